/*
 * Exposes the inputs of a comments area as dependency properties, so that XAML can bind the
 * comment list, the draft text, the placeholder, the add command and two permission flags. The
 * code-behind holds no logic of its own; every property is a plain wrapper over GetValue and
 * SetValue, and all behaviour lives in the bindings and the markup.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LannoDor.Controls.Sections
{
    public partial class CommentsSection : UserControl
    {
        public static readonly DependencyProperty CommentsProperty =
            DependencyProperty.Register(nameof(Comments), typeof(IEnumerable), typeof(CommentsSection), new PropertyMetadata(null));

        /// <summary>
        /// The draft text binds two-way by default, so text typed into the control flows back to
        /// the bound source without setting Mode=TwoWay at the use site.
        /// </summary>
        public static readonly DependencyProperty CommentTextProperty =
            DependencyProperty.Register(nameof(CommentText), typeof(string), typeof(CommentsSection),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register(nameof(PlaceholderText), typeof(string), typeof(CommentsSection), new PropertyMetadata(null));

        public static readonly DependencyProperty AddCommentCommandProperty =
            DependencyProperty.Register(nameof(AddCommentCommand), typeof(ICommand), typeof(CommentsSection), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false, so adding stays off until a binding turns it on.
        /// </summary>
        public static readonly DependencyProperty CanAddCommentProperty =
            DependencyProperty.Register(nameof(CanAddComment), typeof(bool), typeof(CommentsSection), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true, unlike CanAddComment, so editing is on unless a binding turns it off.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty =
            DependencyProperty.Register(nameof(CanEdit), typeof(bool), typeof(CommentsSection), new PropertyMetadata(true));

        public CommentsSection()
        {
            InitializeComponent();
        }

        public IEnumerable Comments
        {
            get => (IEnumerable)GetValue(CommentsProperty);
            set => SetValue(CommentsProperty, value);
        }

        public string CommentText
        {
            get => (string)GetValue(CommentTextProperty);
            set => SetValue(CommentTextProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public bool CanAddComment
        {
            get => (bool)GetValue(CanAddCommentProperty);
            set => SetValue(CanAddCommentProperty, value);
        }

        public bool CanEdit
        {
            get => (bool)GetValue(CanEditProperty);
            set => SetValue(CanEditProperty, value);
        }

        public ICommand AddCommentCommand
        {
            get => (ICommand)GetValue(AddCommentCommandProperty);
            set => SetValue(AddCommentCommandProperty, value);
        }
    }
}
