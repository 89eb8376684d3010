using System.Globalization;
using System.Resources;

namespace LannoDor.Core
{
    /// <summary>
    /// The texts of Strings.resx (written by hand: the resx generator doesn't run in every build).
    /// Keep one property per key.
    /// </summary>
    public class Strings
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("LannoDor.Core.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// The language looked up; null means the current UI language.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string connectivity_offline => ResourceManager.GetString("connectivity_offline", Culture);

        public static string contextmenu_annotation_paste => ResourceManager.GetString("contextmenu_annotation_paste", Culture);

        public static string custom_forms_cancel_button => ResourceManager.GetString("custom_forms_cancel_button", Culture);

        public static string loading_please_wait => ResourceManager.GetString("loading_please_wait", Culture);

        public static string tooltip_admin_web_portal => ResourceManager.GetString("tooltip_admin_web_portal", Culture);

        public static string account_email => ResourceManager.GetString("account_email", Culture);

        public static string account_name => ResourceManager.GetString("account_name", Culture);

        public static string account_title => ResourceManager.GetString("account_title", Culture);

        public static string common_back => ResourceManager.GetString("common_back", Culture);

        public static string common_cancel => ResourceManager.GetString("common_cancel", Culture);

        public static string common_close => ResourceManager.GetString("common_close", Culture);

        public static string common_save => ResourceManager.GetString("common_save", Culture);

        public static string email_selection_title => ResourceManager.GetString("email_selection_title", Culture);

        public static string error_service_unreachable => ResourceManager.GetString("error_service_unreachable", Culture);

        public static string features_developer_mode => ResourceManager.GetString("features_developer_mode", Culture);

        public static string features_text_samples => ResourceManager.GetString("features_text_samples", Culture);

        public static string features_title => ResourceManager.GetString("features_title", Culture);

        public static string forgot_password_error_email_required => ResourceManager.GetString("forgot_password_error_email_required", Culture);

        public static string forgot_password_hint => ResourceManager.GetString("forgot_password_hint", Culture);

        public static string forgot_password_send => ResourceManager.GetString("forgot_password_send", Culture);

        public static string forgot_password_title => ResourceManager.GetString("forgot_password_title", Culture);

        public static string home_menu => ResourceManager.GetString("home_menu", Culture);

        public static string home_project_settings => ResourceManager.GetString("home_project_settings", Culture);

        public static string home_sync => ResourceManager.GetString("home_sync", Culture);

        public static string home_sync_status => ResourceManager.GetString("home_sync_status", Culture);

        public static string home_syncing => ResourceManager.GetString("home_syncing", Culture);

        public static string home_title => ResourceManager.GetString("home_title", Culture);

        public static string language_menu_title => ResourceManager.GetString("language_menu_title", Culture);

        public static string login_email => ResourceManager.GetString("login_email", Culture);

        public static string login_error_missing_fields => ResourceManager.GetString("login_error_missing_fields", Culture);

        public static string login_error_wrong_credentials => ResourceManager.GetString("login_error_wrong_credentials", Culture);

        public static string login_forgot_password => ResourceManager.GetString("login_forgot_password", Culture);

        public static string login_password => ResourceManager.GetString("login_password", Culture);

        public static string login_saved_emails => ResourceManager.GetString("login_saved_emails", Culture);

        public static string login_sign_in => ResourceManager.GetString("login_sign_in", Culture);

        public static string login_sso => ResourceManager.GetString("login_sso", Culture);

        public static string menu_account => ResourceManager.GetString("menu_account", Culture);

        public static string menu_features => ResourceManager.GetString("menu_features", Culture);

        public static string menu_plan => ResourceManager.GetString("menu_plan", Culture);

        public static string menu_preferences => ResourceManager.GetString("menu_preferences", Culture);

        public static string menu_sign_out => ResourceManager.GetString("menu_sign_out", Culture);

        public static string menu_support => ResourceManager.GetString("menu_support", Culture);

        public static string menu_support_email_body => ResourceManager.GetString("menu_support_email_body", Culture);

        public static string menu_support_email_subject => ResourceManager.GetString("menu_support_email_subject", Culture);

        public static string password_reset_sent_back => ResourceManager.GetString("password_reset_sent_back", Culture);

        public static string password_reset_sent_message => ResourceManager.GetString("password_reset_sent_message", Culture);

        public static string password_reset_sent_title => ResourceManager.GetString("password_reset_sent_title", Culture);

        public static string plan_free => ResourceManager.GetString("plan_free", Culture);

        public static string plan_paid => ResourceManager.GetString("plan_paid", Culture);

        public static string plan_title => ResourceManager.GetString("plan_title", Culture);

        public static string project_settings_error_name_required => ResourceManager.GetString("project_settings_error_name_required", Culture);

        public static string project_settings_name => ResourceManager.GetString("project_settings_name", Culture);

        public static string project_settings_title => ResourceManager.GetString("project_settings_title", Culture);

        public static string skip_sync_message => ResourceManager.GetString("skip_sync_message", Culture);

        public static string skip_sync_skip => ResourceManager.GetString("skip_sync_skip", Culture);

        public static string skip_sync_title => ResourceManager.GetString("skip_sync_title", Culture);

        public static string sso_error_failed => ResourceManager.GetString("sso_error_failed", Culture);

        public static string sso_error_refused => ResourceManager.GetString("sso_error_refused", Culture);

        public static string sso_title => ResourceManager.GetString("sso_title", Culture);

        public static string sync_status_not_synced => ResourceManager.GetString("sync_status_not_synced", Culture);

        public static string sync_status_synced => ResourceManager.GetString("sync_status_synced", Culture);

        public static string sync_status_syncing => ResourceManager.GetString("sync_status_syncing", Culture);

        public static string text_samples_sample => ResourceManager.GetString("text_samples_sample", Culture);

        public static string text_samples_title => ResourceManager.GetString("text_samples_title", Culture);

        public static string preferences_title => ResourceManager.GetString("preferences_title", Culture);

        public static string preferences_edit_profile => ResourceManager.GetString("preferences_edit_profile", Culture);

        public static string preferences_change_password => ResourceManager.GetString("preferences_change_password", Culture);

        public static string preferences_language => ResourceManager.GetString("preferences_language", Culture);

        public static string preferences_time_zone => ResourceManager.GetString("preferences_time_zone", Culture);

        public static string preferences_time_zone_automatic => ResourceManager.GetString("preferences_time_zone_automatic", Culture);

        public static string preferences_cache => ResourceManager.GetString("preferences_cache", Culture);

        public static string preferences_cache_size => ResourceManager.GetString("preferences_cache_size", Culture);

        public static string preferences_cache_limit => ResourceManager.GetString("preferences_cache_limit", Culture);

        public static string preferences_clear_cache => ResourceManager.GetString("preferences_clear_cache", Culture);

        public static string preferences_licenses => ResourceManager.GetString("preferences_licenses", Culture);

        public static string preferences_custom_forms => ResourceManager.GetString("preferences_custom_forms", Culture);

        public static string preferences_plan => ResourceManager.GetString("preferences_plan", Culture);

        public static string change_password_current => ResourceManager.GetString("change_password_current", Culture);

        public static string change_password_new => ResourceManager.GetString("change_password_new", Culture);

        public static string change_password_confirm => ResourceManager.GetString("change_password_confirm", Culture);

        public static string change_password_empty => ResourceManager.GetString("change_password_empty", Culture);

        public static string change_password_mismatch => ResourceManager.GetString("change_password_mismatch", Culture);

        public static string change_password_wrong_current => ResourceManager.GetString("change_password_wrong_current", Culture);

        public static string profile_first_name => ResourceManager.GetString("profile_first_name", Culture);

        public static string profile_last_name => ResourceManager.GetString("profile_last_name", Culture);

        public static string plan_pro_ad => ResourceManager.GetString("plan_pro_ad", Culture);

        public static string custom_forms_pro_ad => ResourceManager.GetString("custom_forms_pro_ad", Culture);

        public static string custom_forms_saved => ResourceManager.GetString("custom_forms_saved", Culture);

        public static string cancel => ResourceManager.GetString("cancel", Culture);

        public static string delete => ResourceManager.GetString("delete", Culture);

        public static string daily_report_comment_delete_title => ResourceManager.GetString("daily_report_comment_delete_title", Culture);

        public static string daily_report_comment_delete_message => ResourceManager.GetString("daily_report_comment_delete_message", Culture);

        public static string daily_report_delete_title => ResourceManager.GetString("daily_report_delete_title", Culture);

        public static string daily_report_delete_message => ResourceManager.GetString("daily_report_delete_message", Culture);

        public static string daily_report_error_read_only => ResourceManager.GetString("daily_report_error_read_only", Culture);

        public static string daily_report_error_departure_before_arrival => ResourceManager.GetString("daily_report_error_departure_before_arrival", Culture);

        public static string daily_report_error_not_submitted => ResourceManager.GetString("daily_report_error_not_submitted", Culture);

        public static string daily_report_error_comment_required => ResourceManager.GetString("daily_report_error_comment_required", Culture);

        public static string daily_report_group_resources => ResourceManager.GetString("daily_report_group_resources", Culture);

        public static string daily_report_group_siteactivity => ResourceManager.GetString("daily_report_group_siteactivity", Culture);

        public static string daily_report_group_safety => ResourceManager.GetString("daily_report_group_safety", Culture);

        public static string daily_report_section_workforce => ResourceManager.GetString("daily_report_section_workforce", Culture);

        public static string daily_report_section_equipment => ResourceManager.GetString("daily_report_section_equipment", Culture);

        public static string daily_report_section_deliveries => ResourceManager.GetString("daily_report_section_deliveries", Culture);

        public static string daily_report_section_visitors => ResourceManager.GetString("daily_report_section_visitors", Culture);

        public static string daily_report_section_observations => ResourceManager.GetString("daily_report_section_observations", Culture);

        public static string daily_report_section_healthsafety => ResourceManager.GetString("daily_report_section_healthsafety", Culture);

        public static string workflows_title => ResourceManager.GetString("workflows_title", Culture);

        public static string workflows_group_by => ResourceManager.GetString("workflows_group_by", Culture);

        public static string workflows_group_by_none => ResourceManager.GetString("workflows_group_by_none", Culture);

        public static string workflows_group_by_status => ResourceManager.GetString("workflows_group_by_status", Culture);

        public static string workflows_group_by_type => ResourceManager.GetString("workflows_group_by_type", Culture);

        public static string workflows_group_by_assignee => ResourceManager.GetString("workflows_group_by_assignee", Culture);

        public static string workflows_filters => ResourceManager.GetString("workflows_filters", Culture);

        public static string workflows_filter_pinned => ResourceManager.GetString("workflows_filter_pinned", Culture);

        public static string workflows_no_value => ResourceManager.GetString("workflows_no_value", Culture);

        public static string workflows_clear_filters => ResourceManager.GetString("workflows_clear_filters", Culture);

        public static string workflows_pro_ad_title => ResourceManager.GetString("workflows_pro_ad_title", Culture);

        public static string workflows_pro_ad_text => ResourceManager.GetString("workflows_pro_ad_text", Culture);

        public static string workflow_tab_details => ResourceManager.GetString("workflow_tab_details", Culture);

        public static string workflow_tab_history => ResourceManager.GetString("workflow_tab_history", Culture);

        public static string workflow_group_general => ResourceManager.GetString("workflow_group_general", Culture);

        public static string workflow_group_description => ResourceManager.GetString("workflow_group_description", Culture);

        public static string workflow_group_comments => ResourceManager.GetString("workflow_group_comments", Culture);

        public static string workflow_group_relateditems => ResourceManager.GetString("workflow_group_relateditems", Culture);

        public static string workflow_group_additionalinformation => ResourceManager.GetString("workflow_group_additionalinformation", Culture);

        public static string workflow_history_action => ResourceManager.GetString("workflow_history_action", Culture);

        public static string workflow_history_author => ResourceManager.GetString("workflow_history_author", Culture);

        public static string workflow_history_created => ResourceManager.GetString("workflow_history_created", Culture);

        public static string workflow_history_statuschanged => ResourceManager.GetString("workflow_history_statuschanged", Culture);

        public static string workflow_history_assigneechanged => ResourceManager.GetString("workflow_history_assigneechanged", Culture);

        public static string workflow_history_duedatechanged => ResourceManager.GetString("workflow_history_duedatechanged", Culture);

        public static string workflow_history_commentadded => ResourceManager.GetString("workflow_history_commentadded", Culture);

        public static string workflow_history_fileadded => ResourceManager.GetString("workflow_history_fileadded", Culture);

        public static string workflow_history_fileremoved => ResourceManager.GetString("workflow_history_fileremoved", Culture);

        public static string workflow_history_referencenumberchanged => ResourceManager.GetString("workflow_history_referencenumberchanged", Culture);

        public static string workflow_history_impactchanged => ResourceManager.GetString("workflow_history_impactchanged", Culture);

        public static string workflow_history_sort => ResourceManager.GetString("workflow_history_sort", Culture);

        public static string workflow_refresh => ResourceManager.GetString("workflow_refresh", Culture);

        public static string workflow_reference_number => ResourceManager.GetString("workflow_reference_number", Culture);

        public static string workflow_attach_files => ResourceManager.GetString("workflow_attach_files", Culture);

        public static string workflow_attachments => ResourceManager.GetString("workflow_attachments", Culture);

        public static string workflow_jump_to => ResourceManager.GetString("workflow_jump_to", Culture);

        public static string workflow_status_last_changed => ResourceManager.GetString("workflow_status_last_changed", Culture);

        public static string workflow_due_date => ResourceManager.GetString("workflow_due_date", Culture);

        public static string workflow_created => ResourceManager.GetString("workflow_created", Culture);

        public static string workflow_cost_impact => ResourceManager.GetString("workflow_cost_impact", Culture);

        public static string workflow_schedule_impact => ResourceManager.GetString("workflow_schedule_impact", Culture);

        public static string workflow_impact_days => ResourceManager.GetString("workflow_impact_days", Culture);

        public static string workflow_upload_errors => ResourceManager.GetString("workflow_upload_errors", Culture);

        public static string workflow_choose_files => ResourceManager.GetString("workflow_choose_files", Culture);

        public static string workflow_open => ResourceManager.GetString("workflow_open", Culture);

        public static string workflow_remove => ResourceManager.GetString("workflow_remove", Culture);

        public static string workflow_save => ResourceManager.GetString("workflow_save", Culture);

        public static string workflow_cancel => ResourceManager.GetString("workflow_cancel", Culture);

        public static string workflow_close => ResourceManager.GetString("workflow_close", Culture);

        public static string workflow_back => ResourceManager.GetString("workflow_back", Culture);

        public static string daily_report_list_title => ResourceManager.GetString("daily_report_list_title", Culture);

        public static string daily_report_add => ResourceManager.GetString("daily_report_add", Culture);

        public static string daily_report_filter => ResourceManager.GetString("daily_report_filter", Culture);

        public static string daily_report_filter_exact => ResourceManager.GetString("daily_report_filter_exact", Culture);

        public static string daily_report_filter_after => ResourceManager.GetString("daily_report_filter_after", Culture);

        public static string daily_report_filter_before => ResourceManager.GetString("daily_report_filter_before", Culture);

        public static string daily_report_filter_apply => ResourceManager.GetString("daily_report_filter_apply", Culture);

        public static string daily_report_filter_clear => ResourceManager.GetString("daily_report_filter_clear", Culture);

        public static string daily_report_date => ResourceManager.GetString("daily_report_date", Culture);

        public static string daily_report_status_draft => ResourceManager.GetString("daily_report_status_draft", Culture);

        public static string daily_report_status_submitted => ResourceManager.GetString("daily_report_status_submitted", Culture);

        public static string daily_report_status_approved => ResourceManager.GetString("daily_report_status_approved", Culture);

        public static string daily_report_status_rejected => ResourceManager.GetString("daily_report_status_rejected", Culture);

        public static string daily_report_submit => ResourceManager.GetString("daily_report_submit", Culture);

        public static string daily_report_approve => ResourceManager.GetString("daily_report_approve", Culture);

        public static string daily_report_reject => ResourceManager.GetString("daily_report_reject", Culture);

        public static string daily_report_menu => ResourceManager.GetString("daily_report_menu", Culture);

        public static string daily_report_jump_to => ResourceManager.GetString("daily_report_jump_to", Culture);

        public static string daily_report_add_item => ResourceManager.GetString("daily_report_add_item", Culture);

        public static string daily_report_edit_date => ResourceManager.GetString("daily_report_edit_date", Culture);

        public static string daily_report_expand_all => ResourceManager.GetString("daily_report_expand_all", Culture);

        public static string daily_report_collapse_all => ResourceManager.GetString("daily_report_collapse_all", Culture);

        public static string daily_report_weather => ResourceManager.GetString("daily_report_weather", Culture);

        public static string daily_report_notes => ResourceManager.GetString("daily_report_notes", Culture);

        public static string daily_report_none => ResourceManager.GetString("daily_report_none", Culture);

        public static string daily_report_comment_placeholder => ResourceManager.GetString("daily_report_comment_placeholder", Culture);

        public static string daily_report_confirm_title => ResourceManager.GetString("daily_report_confirm_title", Culture);

        public static string daily_report_confirm_message => ResourceManager.GetString("daily_report_confirm_message", Culture);

        public static string daily_report_approve_title => ResourceManager.GetString("daily_report_approve_title", Culture);

        public static string daily_report_reject_title => ResourceManager.GetString("daily_report_reject_title", Culture);

        public static string daily_report_review_comment => ResourceManager.GetString("daily_report_review_comment", Culture);

        public static string daily_report_create_title => ResourceManager.GetString("daily_report_create_title", Culture);

        public static string daily_report_edit_title => ResourceManager.GetString("daily_report_edit_title", Culture);

        public static string daily_report_pro_ad => ResourceManager.GetString("daily_report_pro_ad", Culture);

        public static string daily_report_company => ResourceManager.GetString("daily_report_company", Culture);

        public static string daily_report_trade => ResourceManager.GetString("daily_report_trade", Culture);

        public static string daily_report_workers => ResourceManager.GetString("daily_report_workers", Culture);

        public static string daily_report_hours => ResourceManager.GetString("daily_report_hours", Culture);

        public static string daily_report_name => ResourceManager.GetString("daily_report_name", Culture);

        public static string daily_report_quantity => ResourceManager.GetString("daily_report_quantity", Culture);

        public static string daily_report_supplier => ResourceManager.GetString("daily_report_supplier", Culture);

        public static string daily_report_description => ResourceManager.GetString("daily_report_description", Culture);

        public static string daily_report_time => ResourceManager.GetString("daily_report_time", Culture);

        public static string daily_report_arrival => ResourceManager.GetString("daily_report_arrival", Culture);

        public static string daily_report_departure => ResourceManager.GetString("daily_report_departure", Culture);

        public static string daily_report_conditions => ResourceManager.GetString("daily_report_conditions", Culture);

        public static string daily_report_temperature => ResourceManager.GetString("daily_report_temperature", Culture);

        public static string daily_report_wind_speed => ResourceManager.GetString("daily_report_wind_speed", Culture);

        public static string daily_report_precipitation => ResourceManager.GetString("daily_report_precipitation", Culture);

        public static string daily_report_max_temperature => ResourceManager.GetString("daily_report_max_temperature", Culture);

        public static string daily_report_max_wind_speed => ResourceManager.GetString("daily_report_max_wind_speed", Culture);

        public static string issue_title_required => ResourceManager.GetString("issue_title_required", Culture);

        public static string issue_filter_overdue => ResourceManager.GetString("issue_filter_overdue", Culture);

        public static string issue_source_all => ResourceManager.GetString("issue_source_all", Culture);

        public static string today => ResourceManager.GetString("today", Culture);

        public static string common_select_all => ResourceManager.GetString("common_select_all", Culture);
    

        public static string issues_title => ResourceManager.GetString("issues_title", Culture);

        public static string issue_new => ResourceManager.GetString("issue_new", Culture);

        public static string issue_filter => ResourceManager.GetString("issue_filter", Culture);

        public static string issue_source => ResourceManager.GetString("issue_source", Culture);

        public static string issue_sort_number => ResourceManager.GetString("issue_sort_number", Culture);

        public static string issue_sort_due_date => ResourceManager.GetString("issue_sort_due_date", Culture);

        public static string issue_group_by_status => ResourceManager.GetString("issue_group_by_status", Culture);

        public static string issue_export => ResourceManager.GetString("issue_export", Culture);

        public static string issue_edit_lists => ResourceManager.GetString("issue_edit_lists", Culture);

        public static string issue_title => ResourceManager.GetString("issue_title", Culture);

        public static string issue_description => ResourceManager.GetString("issue_description", Culture);

        public static string issue_type => ResourceManager.GetString("issue_type", Culture);

        public static string issue_category => ResourceManager.GetString("issue_category", Culture);

        public static string issue_priority => ResourceManager.GetString("issue_priority", Culture);

        public static string issue_impact => ResourceManager.GetString("issue_impact", Culture);

        public static string issue_assignee => ResourceManager.GetString("issue_assignee", Culture);

        public static string issue_due_date => ResourceManager.GetString("issue_due_date", Culture);

        public static string issue_location => ResourceManager.GetString("issue_location", Culture);

        public static string issue_photos => ResourceManager.GetString("issue_photos", Culture);

        public static string issue_files => ResourceManager.GetString("issue_files", Culture);

        public static string issue_comments => ResourceManager.GetString("issue_comments", Culture);

        public static string issue_history => ResourceManager.GetString("issue_history", Culture);

        public static string issue_complete => ResourceManager.GetString("issue_complete", Culture);

        public static string issue_close => ResourceManager.GetString("issue_close", Culture);

        public static string issue_none => ResourceManager.GetString("issue_none", Culture);

        public static string issue_comment => ResourceManager.GetString("issue_comment", Culture);

        public static string issue_send => ResourceManager.GetString("issue_send", Culture);

        public static string issue_take_photo => ResourceManager.GetString("issue_take_photo", Culture);

        public static string issue_select_photos => ResourceManager.GetString("issue_select_photos", Culture);

        public static string issue_add_files => ResourceManager.GetString("issue_add_files", Culture);

        public static string issue_remove => ResourceManager.GetString("issue_remove", Culture);

        public static string issue_done => ResourceManager.GetString("issue_done", Culture);

        public static string issue_clear => ResourceManager.GetString("issue_clear", Culture);

        public static string issue_export_csv => ResourceManager.GetString("issue_export_csv", Culture);

        public static string issue_export_pdf => ResourceManager.GetString("issue_export_pdf", Culture);

        public static string issue_pdf_comments => ResourceManager.GetString("issue_pdf_comments", Culture);

        public static string issue_pdf_history => ResourceManager.GetString("issue_pdf_history", Culture);

        public static string issue_add => ResourceManager.GetString("issue_add", Culture);

        public static string issue_acronym => ResourceManager.GetString("issue_acronym", Culture);

        public static string issue_rename => ResourceManager.GetString("issue_rename", Culture);

        public static string issue_delete => ResourceManager.GetString("issue_delete", Culture);

        public static string issue_reset => ResourceManager.GetString("issue_reset", Culture);

        public static string issue_page => ResourceManager.GetString("issue_page", Culture);

        public static string issue_show_location => ResourceManager.GetString("issue_show_location", Culture);

        public static string issue_before => ResourceManager.GetString("issue_before", Culture);

        public static string issue_after => ResourceManager.GetString("issue_after", Culture);

        public static string issue_no_category => ResourceManager.GetString("issue_no_category", Culture);

        public static string issue_count => ResourceManager.GetString("issue_count", Culture);
    }
}
