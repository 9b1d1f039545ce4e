using Xunit;

namespace FrameWatch.Tests
{
    public class BoardTests : ProgramTest
    {
        public BoardTests() => Start();

        [Fact]
        public void TheProgramStartsOnTheBoard()
        {
            var screen = Screen;
            Assert.StartsWith("background 1280x720 Landscape image 640x360", screen);
            Assert.Contains("[Board]", screen);
            Assert.DoesNotContain("[Calculator]", screen);
            Assert.Contains("Button nameA \"Player A\"", screen);
            Assert.Contains("Button nameB \"Player B\"", screen);
            Assert.Contains("Button scoreA \"0\"", screen);
            Assert.Contains("Button scoreB \"0\"", screen);
            Assert.Contains("Label frame \"1 / 11\"", screen);
        }
    }
}
