/*
 * Holds one category entry: a position, text, translated text and colour, which default to
 * "#FFFFFF" and empty text unless the two-argument constructor sets both.
 */
using System;

namespace MELTAZA.ELNOREN.DSSearch
{
    public class CategoryItem
    {
        public CategoryItem()
        {
            Colour = "#FFFFFF";
            Text = string.Empty;
        }

        public CategoryItem(string text, string colour)
            : this()
        {
            Text = text;
            Colour = colour;
        }

        public int Index { get;  set; }

        public string Text { get; set; }

        public string TranslatedText { get; set; }

        public string Colour { get; set; }
    }
}
