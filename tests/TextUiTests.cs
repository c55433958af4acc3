/*
 * Each test sends a text command to Player.Run and compares the exact returned text.
 */
using Xunit;

public class TextUiTests
{
    [Fact]
    public void DropdownSample_ShowsBothValuesOrAsksForASelection()
    {
        Player player = new Player();

        Assert.Equal("Selected values:\n2 - 1\n", player.Run("dropdown 2 1"));
        Assert.Equal("Error: Please make a selection\n", player.Run("dropdown 0 -1"));
    }

    [Fact]
    public void DigitValidator_KeepsOnlyDigits()
    {
        // Dropping the letter from 12a3 leaves 123, with the caret after its three characters.
        Assert.Equal("Field: \"123\" | caret 3\n", new Player().Run("digits 12a3"));
    }

    [Fact]
    public void PhoneValidator_FormatsTenDigitsRefusesLettersAndIgnoresMore()
    {
        Player player = new Player();

        Assert.Equal("Field: \"(123) 456-7890\" | caret 14\n", player.Run("phone 1234567890"));
        // Without ab, twelve digits remain; only the first ten show, and caret 14 is the formatted
        // length.
        Assert.Equal("Field: \"(123) 456-7890\" | caret 14\n", player.Run("phone 12ab3456789012"));
    }
}
