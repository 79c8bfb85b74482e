/*
 * Editor that caps how much space it asks for during layout. OnMeasure measures the base editor
 * against the current Width and MaxHeight, then trims the requested height to MaxHeight and the
 * requested width to Width.
 */
using Xamarin.Forms;

namespace ConclaveApp.CustomRenderers
{
    public class CustomEditor : Editor
    {
        /// <summary>
        /// OneWayToSource means a binding pushes this value out to its source rather than reading
        /// from it, so the 100 default is what a bound source receives.
        /// </summary>
        public static readonly BindableProperty MaxHeightProperty =
    BindableProperty.Create(propertyName: "MaxHeight",
                            returnType: typeof(double),
                            declaringType: typeof(CustomEditor),
                            defaultValue: 100.0,
                            defaultBindingMode: BindingMode.OneWayToSource);


        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }

        public static readonly BindableProperty MaxWidthProperty =
            BindableProperty.Create(propertyName: "MaxWidth",
                            returnType: typeof(double),
                            declaringType: typeof(CustomEditor),
                            defaultValue: 350.0,
                            defaultBindingMode: BindingMode.TwoWay);

        public double MaxWidth
        {
            get { return (double)GetValue(MaxWidthProperty); }
            set { SetValue(MaxWidthProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {

            var baseRequest = base.OnMeasure(Width, MaxHeight);

            // Example: with MaxHeight 100, a base request 160 high becomes 100 high, while a
            // request 80 high stays 80.
            if(baseRequest.Request.Height > MaxHeight)
            {
                baseRequest.Request = new Size(baseRequest.Request.Width, MaxHeight);
            }

            if(baseRequest.Request.Width > Width)
            {
                baseRequest.Request = new Size(Width, baseRequest.Request.Height);
            }
            return baseRequest;

        }
    }

}
