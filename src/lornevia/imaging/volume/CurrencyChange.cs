/*
 * Fixed set of three named integer constants, Image, Volume and Tissue, valued 1 to 3.
 */
using lornevia.util;

namespace lornevia.imaging.volume
{
public class CurrencyChange : IntEnum
{
    public static readonly CurrencyChange Image = new CurrencyChange("Image", 1);
    public static readonly CurrencyChange Volume = new CurrencyChange("Volume", 2);
    public static readonly CurrencyChange Tissue = new CurrencyChange("Tissue", 3);

    private CurrencyChange(string name, int value) : base(name, value)
    {
    }
}
}
