/*
 * Plain data holder for one news item; every field, the date and the categories included, is kept
 * as text and none is parsed.
 */
namespace RaldeTro.Models
{
    public class News
    {
        public string Id { get; set; }
        public string Date { get; set; }
        public string Categories { get; set; }
        public string Link { get; set; }
        public string Title { get; set; }
        public string Excerpt { get; set; }
        public string Image { get; set; }
    }
}
