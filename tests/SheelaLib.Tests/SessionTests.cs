/*
 * Checks the simplest duplex job: two pages give one sheet, with page 1 on the front and page 2 on
 * the back.
 */
using Xunit;
using static SheelaLib.Tests.Job;

namespace SheelaLib.Tests
{
    public class SessionTests
    {
        [Fact]
        public void TwoDoubleSidedPagesGiveOneSheetWithAPageOnEachFace()
        {
            var sheets = Run(Deliverset(), Pages(2));

            var sheet = Assert.Single(sheets);
            var rendering = Flatten(sheet);
            Assert.Equal(new[] { 1 }, PageIds(rendering.Front));
            Assert.Equal(new[] { 2 }, PageIds(rendering.Back));
        }
    }
}
