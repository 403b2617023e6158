/*
 * Checks the AlarmType lookups against their resource texts: the whole key-to-text table, text
 * back to key, and key to text.
 */
using System.Linq;
using HDD_Tools;
using HDD_Tools.Resources;
using Xunit;

public class EnumsTests
{
    [Fact]
    public void AllDescriptionsGiveEachVideoTypeItsResourceTextInOrder()
    {
        var descriptions = Enums.GetAllDescriptions(typeof(AlarmType));

        // Keys come out in ascending order and jump from 7 to 11, so 8 to 10 have no entry.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 11 }, descriptions.Keys.ToArray());
        Assert.Equal(new[]
        {
            Resource.AllType, Resource.WPQUERY_REC_T_MANUAL, Resource.WPQUERY_REC_T_DATE,
            Resource.MotionDetect, Resource.AlarmInput, Resource.CardNumberEvent,
            Resource.VideoLoss, Resource.VideoCover, Resource.IntelligenceEvent
        }, descriptions.Values.ToArray());
        // Pins the literal text of key 0 as well as the resource reference.
        Assert.Equal("All types", descriptions[0]);
    }

    [Fact]
    public void EnumValueMapsAShownTextBackAndAnUnknownOneToZero()
    {
        Assert.Equal(11, Enums.GetEnumValue(typeof(AlarmType), Resource.IntelligenceEvent));
        // An unknown text yields 0, the same key as "All types", so a miss and that entry can't be
        // told apart here.
        Assert.Equal(0, Enums.GetEnumValue(typeof(AlarmType), "no such type"));
    }

    [Fact]
    public void EnumDescriptionGivesAMembersTextAndANonMembersToString()
    {
        Assert.Equal(Resource.CardNumberEvent, Enums.GetEnumDescription(typeof(AlarmType), AlarmType.CardNumber));
        // 8 has no entry, so its text is just the number.
        Assert.Equal("8", Enums.GetEnumDescription(typeof(AlarmType), (AlarmType)8));
    }
}
