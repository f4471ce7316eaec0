using Xamarin.Forms;

namespace RaldeTro.Controls
{
    /// <summary>
    /// A FlyoutItem whose icon is a FontAwesome glyph, bound by the Shell's ItemTemplate.
    /// </summary>
    public class FlyoutItemIconFont : FlyoutItem
    {
        public static readonly BindableProperty IconGlyphProperty =
            BindableProperty.Create(nameof(IconGlyph), typeof(string), typeof(FlyoutItemIconFont), string.Empty);

        public string IconGlyph
        {
            get { return (string)GetValue(IconGlyphProperty); }
            set { SetValue(IconGlyphProperty, value); }
        }
    }
}
