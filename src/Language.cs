/*
 * Holds two settable strings, Culture and Lang, with no logic of its own.
 */
namespace DravoVo
{
    public class Language
    {
        public string Culture { get; set; }
        public string Lang { get; set; }
    }
}
