/*
 * Tests the UI root and the FPV screen effect. The first test builds a canvas named UIViewRoot and
 * sends the open event twice. It then checks that exactly one active ViewSupport child exists as
 * the last child, and that the close event removes it. The second test drives EffectScreen through
 * its states and reads the shader name and shader values of one material. Dispose destroys the
 * canvas and clears the event machine.
 */
using COMMON;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>The UI root: a view's prefab opened under it and closed again by the events the app sends;
    /// the FPV screen effect's states.</summary>
    public class UIViewTests : StandInTest
    {
        /// <summary>
        /// Stays null in the effect test, which makes no canvas, so Dispose checks it before
        /// destroying.
        /// </summary>
        private GameObject mCanvas;

        public override void Dispose()
        {
            // The root keeps itself across scene loads, so the test removes it.
            if (mCanvas != null) Object.DestroyImmediate(mCanvas);
            EventMachine.SetNull();
            base.Dispose();
        }

        [Fact]
        public void A_view_prefab_opens_under_the_root_once_and_closes_by_event()
        {
            // Named as the app finds it (GameObject.Find("UIViewRoot")).
            mCanvas = new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler));
            var root = mCanvas.AddComponent<UIViewRoot>();
            // One step lets the new root run before any event is sent.
            Host.Step();

            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Support);
            // A second open for the same module must not add a second copy, as the count of one
            // below shows.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Support);
            Host.Step();
            Transform view = mCanvas.transform.Find("ViewSupport");
            Assert.NotNull(view);
            Assert.True(view.gameObject.activeInHierarchy);
            // As the last child, the view is drawn above its siblings.
            Assert.Equal(view, mCanvas.transform.GetChild(mCanvas.transform.childCount - 1));
            Assert.Equal(1, CountChildren("ViewSupport"));
            Assert.True(root.ViewIsExist(ModuleType.MT_Support));

            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Support);
            // This is checked with no step in between, so the close takes effect during the send.
            Assert.Null(mCanvas.transform.Find("ViewSupport"));
            Assert.False(root.ViewIsExist(ModuleType.MT_Support));
        }

        [Fact]
        public void The_screen_effect_changes_state_and_hears_the_fuzzy_signal_while_waiting()
        {
            var effect = Object.Instantiate(Resources.Load<GameObject>("EffectScreen")).GetComponent<EffectScreen>();
            // The material is read once, so each state change must switch the shader on this same
            // material.
            Material material = effect.GetComponent<Image>().material;
            Host.Step();
            Assert.Equal("Project/UI/EffectScreen", material.shader.name);

            effect.SetStateDead();
            Host.Run(0.3);
            Assert.Equal("Project/UI/EffectScreenWB", material.shader.name);
            Assert.True(material.GetFloat("_WBOffset") > 0.3f);

            effect.SetStateWait();
            // The fuzzy signal is sent while the effect is waiting, which moves it to the noise
            // shader.
            EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, true);
            Host.Run(0.3);
            Assert.Equal("Project/UI/EffectScreeFnuzzy", material.shader.name);
            Assert.True(material.GetFloat("_NoiseOffset") > 0.05f);

            // While the lock is set, SetStateNormal leaves the current shader in place.
            effect.IsEffectLock = true;
            effect.SetStateNormal();
            Assert.Equal("Project/UI/EffectScreeFnuzzy", material.shader.name);
            effect.IsEffectLock = false;
            effect.SetStateNormal();
            Assert.Equal("Project/UI/EffectScreen", material.shader.name);
        }

        /// <summary>
        /// Counts only direct children whose name matches exactly. For example, one ViewSupport
        /// child gives 1.
        /// </summary>
        private int CountChildren(string name)
        {
            int n = 0;
            for (int i = 0; i < mCanvas.transform.childCount; i++)
                if (mCanvas.transform.GetChild(i).name == name) n++;
            return n;
        }
    }
}
