/*
 * A StackLayout control, laid out by compiled XAML, that exposes four bindable properties (an
 * image source string, an integer point count, a visibility flag and a command) so that a page can
 * bind values into it, and with two-way mode receive values set on the control back into its own
 * bound properties.
 */
using SOLVATIA.Mobile.Localization.Extensions;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PointFrameControl : StackLayout
	{
		/// <summary>
		/// Each property is registered with BindingMode.TwoWay, so a value set on the control is
		/// pushed back to the binding source.
		/// </summary>
		public static readonly BindableProperty ImageSourceProperty =
			BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(PointFrameControl), null, BindingMode.TwoWay);
		public static readonly BindableProperty PointsProperty =
			BindableProperty.Create(nameof(Points), typeof(int), typeof(PointFrameControl), null, BindingMode.TwoWay);
		/// <summary>
		/// Registered as IsVisibleChangePoints, the name XAML bindings and change notifications
		/// use.
		/// </summary>
		public static readonly BindableProperty IsVisibleChangePointsProperty =
			BindableProperty.Create(nameof(IsVisibleChangePoints), typeof(bool), typeof(PointFrameControl), null, BindingMode.TwoWay);
		/// <summary>
		/// Holds any ICommand. The binding source supplies its CanExecute and Execute logic.
		/// </summary>
		public static readonly BindableProperty ChangePointsCommandProperty =
			BindableProperty.Create(nameof(ChangePointsCommand), typeof(ICommand), typeof(PointFrameControl), null, BindingMode.TwoWay);

		public string ImageSource
		{
			get { return (string)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}
		/// <summary>
		/// The wrappers only read and write the bindable value store, so setting a property in code
		/// or through a binding raises the same change notification.
		/// </summary>
		public int Points
		{
			get { return (int)GetValue(PointsProperty); }
			set { SetValue(PointsProperty, value); }
		}
		public bool IsVisibleChangePoints
		{
			get { return (bool)GetValue(IsVisibleChangePointsProperty); }
			set { SetValue(IsVisibleChangePointsProperty, value); }
		}
		public ICommand ChangePointsCommand
		{
			get { return (ICommand)GetValue(ChangePointsCommandProperty); }
			set { SetValue(ChangePointsCommandProperty, value); }
		}
		public PointFrameControl()
		{
			// InitializeComponent builds the children from the compiled XAML, so it must run
			// before any child element is used.
			InitializeComponent();
		}
	}
}
