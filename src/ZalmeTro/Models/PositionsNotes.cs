/*
 * A note text together with a boolean checked flag.
 */
namespace ZalmeTro.Models
{
    public class PositionsNotes
    {
        public bool isChecked { get; set; }
        public string Note { get; set; }
    }
}
