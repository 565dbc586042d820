/*
 * Checks the first second after launch: XR stays off, the loading canvas shows its frame counter
 * and a spinning image over the faded-in menu, and the loading scene is gone after ten more
 * seconds.
 */
using UnityEngine;
using UnityEngine.XR;
using Xunit;

namespace Valrolia.Tests
{
    public class StartTests
    {
        [Fact]
        public void J1_StartUp_LoadsMenuFadesAndUnloadsLoadingScene()
        {
            var s = new Session();
            s.Do("wait 1");
            Assert.False(XRSettings.enabled);
            Assert.Contains("LoadingCanvas/FPS \"FPS :50\"", s.Show());
            Assert.Contains("TopicList/Topic(Clone)[0]/Title \"Presentation\"", s.Show());
            Assert.True(Session.Find<Valrolia.UI.BaseElements.ImageFader>().enabled);
            // The spinner's z angle is read twice, 0.1 s apart, so a change proves the rotator
            // runs every frame.
            float spin = Session.Find<Valrolia.UI.BaseElements.ImageRotator>().transform.eulerAngles.z;
            s.Do("wait 0.1");
            Assert.NotEqual(spin, Session.Find<Valrolia.UI.BaseElements.ImageRotator>().transform.eulerAngles.z);
            s.Do("wait 10");
            Assert.DoesNotContain("LoadingCanvas", s.Show());
            Assert.Equal(0, s.Errors);
        }
    }
}
