/*
 * Exposes a chip-select number that can be both read and set.
 */
namespace DortaTor.Hardware.Protocols
{
    public interface IChipSelector
    {
        int ChipSelect { get; set; }
    }
}
