/*
 * A list cell that builds its layout from compiled XAML and, when its tap gesture fires, hands the
 * tapped view to a shared animation helper.
 */
namespace ConclaveApp.LiveWall.CustomCells
{
	using System;
	using System.Runtime.CompilerServices;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	
	
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ImageCell : Xamarin.Forms.ViewCell
	{
		
		public ImageCell()
		{
			// Creates the children declared in the XAML, so it must run before they are used.
			this.InitializeComponent();
		}

		private void TapGestureRecognizer_Tapped(Object sender, EventArgs e)
		{
			Helpers.GeneralMethods.AnimateView(sender);
		}
	}
}
