/*
 * Plain data holder for a category: two text properties, Id and Categoria.
 */
namespace RaldeTro.Models
{
    public class Categories
    {
        public string Id { get; set; }
        public string Categoria { get; set; }
    }
}
