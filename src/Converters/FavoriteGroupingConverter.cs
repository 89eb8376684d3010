/*
 * Produces the header text for a CollectionViewGroup of favorites from the first item in the
 * group. If the current account owns that item, the header is the localized "my favorites" text.
 * Otherwise the header is the owner name of that favorite.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MvvmCross;
using MvvmCross.Localization;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Converters
{
	public class FavoriteGroupingConverter : IValueConverter
	{
		/// <summary>
		/// Both services are resolved from the MvvmCross IoC container when the converter instance
		/// is created.
		/// </summary>
		private readonly AccountService _accountService = Mvx.IoCProvider.Resolve<AccountService>();
		private readonly IMvxLanguageBinder _textSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>()!;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var firstItem = (value as CollectionViewGroup)?.Items[0] as FavoriteItemViewModel;

			// Only the first item is inspected, so the whole group takes its header from that
			// item's owner.
			if(firstItem != null && firstItem.OwnerId == _accountService.Account.Id)
			{
				return _textSource.GetText("favorite_permission_my_favorites");
			}
			// A value that is not a group, or a first item that is not a FavoriteItemViewModel,
			// yields null here.
			return firstItem?.Favorite?.OwnerName;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
