/*
 * Start-up tests: the flyout built from App._menus_app with its logo, exit item and version, and
 * the first page shown online and offline.
 */
using System;
using System.Linq;
using RaldeTro.Controls;
using RaldeTro.Views;
using Xamarin.Forms;
using Xunit;

namespace RaldeTro.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void Start_ShowsFlyoutBuiltFromMenusAndTheFirstPage()
        {
            var phone = Start();

            var shell = Assert.IsType<AppShell>(phone.App.MainPage);
            shell.SendAppearing();
            // Each flyout item gives its title, the name of the page type its first content
            // template creates, and its glyph's first char in lower-case hex. For example, char
            // U+F52B gives "f52b".
            var items = shell.Items.OfType<FlyoutItemIconFont>()
                .Select(i => (i.Title, i.Items[0].Items[0].ContentTemplate.CreateContent().GetType().Name, ((int)i.IconGlyph[0]).ToString("x")));
            Assert.Equal(App._menus_app.Select(m => (m.Label, m.Pagina, m.Icono)), items);
            var flyout = phone.RenderFlyout();
            Assert.Contains("<imagen logo.png>", flyout);
            // The flyout must end with the Salir item and then the version line.
            Assert.EndsWith("> {f52b} Salir  *" + Environment.NewLine + "V.1.0.0" + Environment.NewLine, flyout);

            Assert.IsType<HomePage1>(phone.CurrentPage);
            Assert.StartsWith("RaldeTro" + Environment.NewLine, phone.Render());
        }

        [Fact]
        public void Start_Offline_ShowsNoInternetPage()
        {
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", "1");

            var phone = Start();

            Assert.IsType<NoInternetPage>(phone.CurrentPage);
            Assert.Contains("No hay una conexión válida a internet", phone.Render());
        }
    }
}
