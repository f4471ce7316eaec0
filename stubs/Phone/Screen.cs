// Part of the phone stand-in: draws a page as text (titles, labels, images, switches, pickers,
// list and carousel items as their templates show them) and finds what a touch lands on.
// FontAwesome glyphs show as their code, {f04b}; images as their source.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using MarcTron.Plugin.Controls;
using RaldeTro.Controls;
using Xamarin.Forms;

namespace Phone
{
    public class Screen
    {
        readonly List<(string Text, Action Tap)> _items = new List<(string, Action)>();
        readonly List<Picker> _pickers = new List<Picker>();
        readonly StringBuilder _text = new StringBuilder();
        Page _page;

        public string Render(Page page)
        {
            Begin(page);
            var titleView = Shell.GetTitleView(page);
            if (titleView != null)
                Walk(titleView, 0, null);
            else
                Add(0, "== " + page.Title + " ==", null);
            Walk(page, 0, null);
            return _text.ToString();
        }

        public string RenderFlyout(Shell shell)
        {
            Begin(shell);
            Walk((Element)shell.FlyoutHeader, 0, null);
            foreach (var element in FlyoutElements(shell))
                Add(0, "> " + Glyph(element) + Show(((BaseShellItem)element).Title), Select(shell, element));
            Walk((Element)shell.FlyoutFooter, 0, null);
            return _text.ToString();
        }

        static IEnumerable<Element> FlyoutElements(Shell shell) =>
            ((IShellController)shell).GenerateFlyoutGrouping().SelectMany(g => g);

        static Action Select(Shell shell, Element element) => () => ((IShellController)shell).OnFlyoutItemSelected(element);

        static string Glyph(Element element) => element switch
        {
            FlyoutItemIconFont item => Show(item.IconGlyph) + " ",
            BaseShellItem item when item.Icon is FontImageSource icon => Show(icon.Glyph) + " ",
            _ => ""
        };

        public Action Find(Page page, string text)
        {
            Render(page);
            var item = _items.FirstOrDefault(i => i.Tap != null && string.Equals(i.Text.Trim(), text, StringComparison.OrdinalIgnoreCase));
            if (item.Tap == null)
                item = _items.FirstOrDefault(i => i.Tap != null && i.Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            return item.Tap ?? throw new ArgumentException("nada que tocar: " + text);
        }

        public Action Pick(Page page, string item)
        {
            Render(page);
            var picker = _pickers.FirstOrDefault(p => p.Items.Contains(item)) ?? throw new ArgumentException("nada que elegir: " + item);
            return () => picker.SelectedIndex = picker.Items.IndexOf(item);
        }

        public Action FlyoutItem(Shell shell, string title)
        {
            var element = FlyoutElements(shell)
                .FirstOrDefault(e => string.Equals(((BaseShellItem)e).Title, title, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no está en el menú: " + title);
            return Select(shell, element);
        }

        void Begin(Page page)
        {
            _page = page;
            _items.Clear();
            _pickers.Clear();
            _text.Clear();
        }

        void Add(int depth, string text, Action tap)
        {
            _items.Add((text, tap));
            _text.Append(' ', depth * 2).Append(text).Append(tap == null ? "" : "  *").AppendLine();
        }

        void Walk(Element element, int depth, Action tap)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tgr)
                tap = () => tgr.SendTapped(view);
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrEmpty(label.Text))
                        Add(depth, Show(label.Text), tap);
                    break;
                case Button button:
                    if (!string.IsNullOrEmpty(button.Text))
                        Add(depth, "[ " + button.Text + " ]" + (button.IsEnabled ? "" : " (desactivado)"),
                            button.IsEnabled ? () => ((IButtonController)button).SendClicked() : (Action)null);
                    break;
                case Image image:
                    if (image.Source != null)
                        Add(depth, "<imagen " + image.Source.ToString().Replace("File: ", "").Replace("Uri: ", "") + ">", tap);
                    break;
                case Switch toggle:
                    Add(depth, "Switch " + NameOf(toggle) + ": " + (toggle.IsToggled ? "activado" : "desactivado"), () => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case Picker picker:
                    _pickers.Add(picker);
                    Add(depth, picker.Title + " " + (picker.SelectedItem ?? "-") + " [" + string.Join(" | ", picker.Items) + "]", null);
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Add(depth, "(cargando…)", null);
                    break;
                case WebView web:
                    Add(depth, "<web " + (web.Source as UrlWebViewSource)?.Url + ">", null);
                    break;
                case MTAdView ad:
                    Add(depth, "<anuncio " + ad.AdsId + ">", null);
                    break;
                case ListView list:
                    var index = 0;
                    foreach (var item in list.ItemsSource ?? new object[0])
                    {
                        var cell = (ViewCell)list.ItemTemplate.CreateContent();
                        cell.BindingContext = item;
                        var row = index++;
                        Walk(cell.View, depth + 1, () => list.NotifyRowTapped(row, cell));
                    }
                    // Only the list's footer is walked; a Header, which a ListView shows above its
                    // rows, is not drawn here.
                    Walk(list.Footer as View, depth, null);
                    break;
                case ItemsView items:
                    foreach (var item in items.ItemsSource ?? new object[0])
                    {
                        var itemView = (View)items.ItemTemplate.CreateContent();
                        itemView.BindingContext = item;
                        // Items of a CollectionView or CarouselView get no tap of their own, so
                        // touching one never selects it as it does on a phone when the view's
                        // SelectionMode allows; only tap recognizers inside the template fire.
                        Walk(itemView, depth + 1, null);
                    }
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        Walk(child, depth, tap);
                    break;
            }
        }

        string NameOf(Element element)
        {
            var owner = _page is Shell ? null : _page;
            return owner?.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .FirstOrDefault(f => f.GetValue(owner) == element)?.Name;
        }

        /// <summary>FontAwesome glyphs (private use area) show as their code.</summary>
        static string Show(string text) =>
            string.Concat(text.Select(c => c >= '\uE000' && c <= '\uF8FF' ? "{" + ((int)c).ToString("x4") + "}" : c.ToString()));
    }
}
