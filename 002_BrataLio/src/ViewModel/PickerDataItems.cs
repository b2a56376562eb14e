/*
 * Holds a single string, nColegio, for one picker entry.
 */
namespace BrataLio.ViewModel
{
    public class PickerDataItems
    {
        public string nColegio { get; set; }
    }
}
