/*
 * Loads view prefabs under a UIViewRoot canvas made in the constructor and checks that taps on
 * their buttons and toggles reach the handlers wired in the prefab files. A view is opened by
 * sending Event_UIView_Open with its module type and stepping once. Dispose destroys the canvas
 * and clears EventMachine so registrations do not carry into the next test.
 */
using COMMON;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>The views' prefab files as a person's taps reach them: a call with a fixed argument
    /// (the LAB's module buttons) and the event's own value (the questionnaire's choices).</summary>
    public class ViewPrefabTests : StandInTest
    {
        private readonly GameObject mCanvas;

        public ViewPrefabTests()
        {
            mCanvas = new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler));
            mCanvas.AddComponent<UIViewRoot>();
            // One step lets UIViewRoot set itself up before a test sends an open event.
            Host.Step();
        }

        public override void Dispose()
        {
            Object.DestroyImmediate(mCanvas);
            EventMachine.SetNull();
            base.Dispose();
        }

        [Fact]
        public void J37_the_LAB_entrance_opens_the_module_its_button_names_and_back_returns()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_LAB);
            Host.Step();

            Host.Click("UIViewRoot/ViewLAB/EntrancePanel/IntroductionButton");
            // Only the introduction module is shown; the code module stays off and the entrance is
            // hidden until back is tapped.
            Assert.True(Host.Find("UIViewRoot/ViewLAB/ModulesRoot/ModuleIntroductionView").activeInHierarchy);
            Assert.False(Host.Find("UIViewRoot/ViewLAB/ModulesRoot/ModuleCodeView").activeSelf);
            Assert.False(Host.Find("UIViewRoot/ViewLAB/EntrancePanel").activeSelf);

            Host.Click("UIViewRoot/ViewLAB/ModulesRoot/ModuleIntroductionView/BackButton");
            Assert.True(Host.Find("UIViewRoot/ViewLAB/EntrancePanel").activeSelf);
            Assert.False(Host.Find("UIViewRoot/ViewLAB/ModulesRoot/ModuleIntroductionView").activeSelf);
        }

        [Fact]
        public void J60_the_questionnaire_submits_once_each_question_has_one_choice()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Questionnaire);
            Host.Step();
            const string content = "UIViewRoot/ViewQuestionnaire/ContentPanel/Step2/Scroll View/Viewport/Content/";
            Host.Click("UIViewRoot/ViewQuestionnaire/ContentPanel/Step1/StartButton");
            var submit = Host.Find(content + "OKButton").GetComponent<Button>();

            // Choice2 then Choice3 on question 1: each question keeps one choice, so Choice3 turns
            // Choice2 off, as the last assert checks; submit stays disabled until question 3 is
            // answered too.
            Host.Toggle(content + "QuestionPanel1/ChociesPanel/Choice2", true);
            Host.Toggle(content + "QuestionPanel1/ChociesPanel/Choice3", true);
            Host.Toggle(content + "QuestionPanel2/ChociesPanel/Choice1", true);
            Assert.False(submit.interactable);
            Host.Toggle(content + "QuestionPanel3/ChociesPanel/Choice4", true);

            Assert.True(submit.interactable);
            Assert.False(Host.Find(content + "QuestionPanel1/ChociesPanel/Choice2").GetComponent<Toggle>().isOn);
        }
    }
}
