namespace RaldeTro.Models
{
    /// <summary>
    /// One flyout entry: Pagina is a view's class name under RaldeTro.Views, Icono a FontAwesome
    /// code as hex text such as "f015", Label the flyout title.
    /// </summary>
    public class Menus
    {
        public string Pagina { get; set; }
        public string Icono { get; set; }
        public string Label { get; set; }
    }
}
