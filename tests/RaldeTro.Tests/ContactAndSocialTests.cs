/*
 * Tests that start the app through AppTest, tap share, social and contact controls, and check the
 * lines the Essentials classes print for each action ("[compartir]", "[abrir]", "[marcar]",
 * "[correo]", "[permiso]"), along with the app's "[toast]" lines. Some tests change App's static
 * settings before Start so that icons and tiles hide; AppTest puts those fields back afterwards.
 * Two helpers read the result: Images takes image names from the rendered text in screen order,
 * and Tiles reads column, row and colour key from the contact page's grid.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace RaldeTro.Tests
{
    public class ContactAndSocialTests : AppTest
    {
        [Fact]
        public void ShareIcon_OnBothHomePages_SharesTheMessage()
        {
            var phone = Start();
            // Share.RequestAsync prints "[compartir] Title: Text", so this is the line expected
            // when the app passes its title and share message.
            var shared = "[compartir] " + App._titulo_app + ": " + App._mensaje_compartir;

            phone.Tap("{f1e0}");
            // Output() also empties the buffer, so the second check can only pass on a line
            // printed by the Radio page's own share icon.
            Assert.Contains(shared, Output());
            phone.OpenFlyoutItem("Radio");
            phone.Tap("{f1e0}");

            Assert.Contains(shared, Output());
        }

        [Fact]
        public void SocialLinks_OnBothHomePages_InOrderAndOpenTheirAddress()
        {
            var phone = Start();
            var icons = new[] { "facebook.png", "twitter.png", "instagram.png", "youtube.png" };

            // Images keeps screen order, so Equal checks the left-to-right order of the icons as
            // well as their presence.
            Assert.Equal(icons, Images(phone.Render(), icons));
            phone.Tap("twitter.png");
            Assert.Contains("[abrir] " + App._twitter, Output());
            phone.OpenFlyoutItem("Radio");
            Assert.Equal(icons, Images(phone.Render(), icons));
            phone.Tap("youtube.png");

            Assert.Contains("[abrir] " + App._youtube, Output());
        }

        [Fact]
        public void HomePage2Contacts_CallAndWhatsapp()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Radio");

            phone.Tap("call.png");
            phone.Tap("whatsapp.png");

            var output = Output();
            Assert.Contains("[marcar] " + App._telefono, output);
            // The message text is percent-encoded: %20 for a space and %C3%AD for the UTF-8 bytes
            // of "í".
            Assert.Contains("[abrir] https://api.whatsapp.com/send?phone=" + App._whatsapp + "&text=Hola%20amigos%20de%20RaldeTro!%20Me%20gustar%C3%ADa%20...", output);
        }

        [Fact]
        public void ContactusPage1_LaysTilesTwoToARowAndEachTileActs()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Contáctenos");

            // Each tuple is (column, row, colour resource key). Five tiles fill two columns: row 0
            // holds phone and email, row 1 facebook and twitter, and row 2 whatsapp alone in
            // column 0.
            Assert.Equal(new[] { (0, 0, "colorTelefono"), (1, 0, "colorEmail"), (0, 1, "colorFacebook"), (1, 1, "colorTwitter"), (0, 2, "colorWhatsapp") },
                Tiles(phone.CurrentPage));
            // All five tiles are tapped before the buffer is read, so every check runs against one
            // combined output.
            foreach (var tile in new[] { "Llamar", "Email", "Facebook", "Twitter", "Whatsapp" })
                phone.Tap(tile);

            var output = Output();
            Assert.Contains("[marcar] " + App._telefono, output);
            Assert.Contains("[correo] " + App._email + " | Contacto desde APP RaldeTro | Hola amigos de RaldeTro, ", output);
            Assert.Contains("[abrir] https://www.messenger.com/t/raldetro", output);
            Assert.Contains("[abrir] https://twitter.com/intent/tweet?text=@raldetro%20-%20", output);
            Assert.Contains("[abrir] https://api.whatsapp.com/send?phone=" + App._whatsapp + "&text=Hola%20amigos%20de%20RaldeTro!%20Me%20gustar%C3%ADa%20obtener%20informaci%C3%B3n%20sobre%20...", output);
        }

        [Fact]
        public void RecordMessage_GrabarAsksForTheMicrophone()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Grabar mensaje");

            phone.Tap("Grabar");

            Assert.Contains("[permiso] Microphone: Granted", Output());
        }

        [Fact]
        public void EmptySettings_HideTheirIconsAndTiles_TilesMoveUp()
        {
            // These are set before Start so the first pages are built with them; Dispose restores
            // the original values.
            App._instagram = "";
            App._whatsapp = "";
            var phone = Start();
            // The same four names are asked for, but with an empty Instagram setting only three
            // come back, still in order.
            Assert.Equal(new[] { "facebook.png", "twitter.png", "youtube.png" }, Images(phone.Render(), new[] { "facebook.png", "twitter.png", "instagram.png", "youtube.png" }));
            phone.OpenFlyoutItem("Radio");
            Assert.DoesNotContain("whatsapp.png", phone.Render());
            Assert.Contains("call.png", phone.Render());

            phone.OpenFlyoutItem("Contáctenos");
            // Email is cleared only after the contact page has been built once. Leaving it for
            // Inicio and opening it again must show the new value.
            App._email = "";
            phone.OpenFlyoutItem("Inicio");
            phone.OpenFlyoutItem("Contáctenos");

            // With email and whatsapp empty, the three tiles left move up and fill the grid in
            // order: (0,0), (1,0), (0,1).
            Assert.Equal(new[] { (0, 0, "colorTelefono"), (1, 0, "colorFacebook"), (0, 1, "colorTwitter") }, Tiles(phone.CurrentPage));
        }

        [Fact]
        public void NullPhoneNumber_ShowsItsToast()
        {
            App._telefono = null;
            var phone = Start();
            phone.OpenFlyoutItem("Radio");
            phone.Tap("call.png");
            Assert.Contains("[toast] Número telefónico no Válido", Output());

            phone.OpenFlyoutItem("Contáctenos");
            phone.Tap("Llamar");

            Assert.Contains("[toast] Número telefónico no Válido", Output());
        }

        /// <summary>
        /// Keeps trimmed lines that start with "&lt;imagen " plus one of the names and cuts from
        /// index 8, the length of "&lt;imagen ", to the first '&gt;'. Example: "&lt;imagen
        /// twitter.png&gt;" gives "twitter.png".
        /// </summary>
        static string[] Images(string screen, string[] names) =>
            screen.Split('\n').Select(l => l.Trim()).Where(l => names.Any(n => l.StartsWith("<imagen " + n))).Select(l => l.Substring(8, l.IndexOf('>') - 8)).ToArray();

        /// <summary>
        /// Each grid child is matched to the first of the five colour resources equal to its
        /// BackgroundColor. First throws if none matches, and the casts throw if the page is not a
        /// ContentPage whose content is a Grid.
        /// </summary>
        static (int, int, string)[] Tiles(Page page) =>
            ((Grid)((ContentPage)page).Content).Children.Select(t => (Grid.GetColumn(t), Grid.GetRow(t),
                new[] { "colorTelefono", "colorEmail", "colorFacebook", "colorTwitter", "colorWhatsapp" }
                    .First(k => (Color)Application.Current.Resources[k] == t.BackgroundColor))).ToArray();
    }
}
