// Licence rules: nothing is activated by default, a malformed key is refused before any request,
// and the refusing licence server leaves the app not activated.
using System.Collections.Generic;
using DD.classes;
using Xunit;

namespace DD.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void AFreshState_IsNotActivated()
        {
            Assert.False(ActivationHelper.IsActivated);
            Assert.Equal("", ActivationHelper.GetLicence());
        }

        [Fact]
        public void OnlyAKeyOfCapitalsDigitsAndDashes_IsWellFormed()
        {
            Assert.True(ActivationHelper.CheckKey("ABCD-1234-EF56"));
            Assert.False(ActivationHelper.CheckKey(""));
            Assert.False(ActivationHelper.CheckKey("ABCD 1234"));
        }

        [Fact]
        public void AnActivationTheServerRefuses_LeavesItNotActivated()
        {
            var events = new List<string>();
            var helper = new ActivationProcessHelper
            {
                OnActivationBeginHandler = (s, e) => events.Add("begin"),
                OnActivationCompleteHandler = (s, e) => events.Add("complete"),
            };

            helper.DoActivate("ABCD-1234-EF56");

            Assert.Equal(new[] { "begin", "complete" }, events);
            Assert.False(ActivationHelper.IsActivated);
        }
    }
}
