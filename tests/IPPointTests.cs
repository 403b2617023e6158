/*
 * Checks how IPPoint parses a dotted string into four parts, clamps each part to a byte, ignores
 * strings that don't split into exactly four parts, and raises a change event for each part that
 * changes.
 */
using System.Collections.Generic;
using Evtador.Controls;
using Xunit;

public class IPPointTests
{
    [Fact]
    public void DottedStringFillsThePartsAndClampsThemToAByte()
    {
        // Surrounding spaces are dropped before the split.
        var ip = new IPPoint(" 192.168.0.1 ");
        Assert.Equal("192.168.0.1", ip.ToString());

        // Each part is clamped on its own: 300 becomes 255 and -5 becomes 0.
        ip.SetIP("300.-5.10.255");
        Assert.Equal("255.0.10.255", ip.ToString());
    }

    [Fact]
    public void StringWithoutFourPartsKeepsThePartsAndAnEmptyOneClearsThem()
    {
        var ip = new IPPoint("10.0.0.1");
        ip.SetIP("1.2.3");
        ip.SetIP("1.2.3.4.5");
        Assert.Equal("10.0.0.1", ip.ToString());

        // Clearing all four parts prints only the three dots.
        ip.SetIP("");
        Assert.Equal("...", ip.ToString());
    }

    [Fact]
    public void ChangedPartRaisesPropertyChangedAndAnUnchangedOneDoesNot()
    {
        var ip = new IPPoint("10.0.0.1");
        var changed = new List<string>();
        ip.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        ip.SetIP("10.0.0.2");

        // Only the fourth part differs, so the single event names Ip4.
        Assert.Equal(new[] { "Ip4" }, changed);
    }
}
