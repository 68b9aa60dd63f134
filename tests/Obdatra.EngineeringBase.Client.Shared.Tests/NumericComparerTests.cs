/*
 * Checks NumericComparer, which compares the digit runs inside strings by their value instead of
 * character by character.
 */
using System.Collections.Generic;
using System.Linq;
using Obdatra.EngineeringBase.Client.Shared;
using Xunit;

public class NumericComparerTests
{
    [Fact]
    public void SortsNumbersInsideNamesByValue()
    {
        // a10 sorts after a2 because 10 is greater than 2, and b1 comes last because b outranks a
        // before any number is compared.
        List<string> names = new List<string> { "a10", "b1", "a2", "a1" };

        names.Sort(new NumericComparer());

        Assert.Equal(new[] { "a1", "a2", "a10", "b1" }, names);
    }

    [Fact]
    public void LeadingZerosRankEqualNumbersWithTheLongerFirst()
    {
        // a001 and a01 have the same value, so the longer run ranks first.
        Assert.True(NumericComparer.CompareString("a001", "a01") < 0);
        Assert.True(NumericComparer.CompareString("a01", "a2") < 0);
        Assert.Equal(0, NumericComparer.CompareString("a01", "a01"));
    }

    [Fact]
    public void EmptyStringsComeFirst()
    {
        // An empty string and null count as equal.
        Assert.Equal(0, NumericComparer.CompareString("", null));
        Assert.True(NumericComparer.CompareString("", "a") < 0);
        Assert.True(NumericComparer.CompareString("a", "") > 0);
    }

    [Fact]
    public void DigitsComeBeforeLettersAndPunctuationBeforeBoth()
    {
        Assert.True(NumericComparer.CompareString("1a", "a1") < 0);
        Assert.True(NumericComparer.CompareString("-a", "a") < 0);
        Assert.True(NumericComparer.CompareString("a", "ab") < 0);
    }
}
