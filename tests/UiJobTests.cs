/*
 * Plays each UI job the way a user would, by typed clicks, keys and waits, and checks the shown
 * lines and controller state. Start reaches the main menu. Quiz answers a topic's three questions
 * up to the click on "end", and Vr takes the VR pages through 360 mode and the exercise to the
 * task complete screen. The tests chain these helpers. Progress and Screen read the controller
 * singletons, so the assertions can check saved scores, unlocks and the current screen that the
 * display does not show. Each test asserts that every session it started logged no errors.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Valrolia.Controllers;
using Valrolia.Controllers.UIData;
using Valrolia.Exercises.Presentation;
using Valrolia.UI;
using Valrolia.UI.Scenes;
using Xunit;

namespace Valrolia.Tests
{
    /// <summary>One test per UI job (J2–J7, J15–J19 of JOBS.md), typed from the start as a user would.</summary>
    public class UiJobTests
    {
        /// <summary>From the start to the main menu.</summary>
        private static Session Start()
        {
            // Waits 1 s so the start screen is up before its button is clicked.
            var s = new Session();
            s.Do("wait 1", "click StartButton");
            return s;
        }

        /// <summary>A topic's quiz from its intro to the click on "end": text answer a on questions 1 and 3,
        /// picture 1 (wrong) on question 2. a = 0 scores 7/10 or 7/9 on the host's topics, a = 1 scores 3/10 on topic 0.</summary>
        private static void Quiz(Session s, int a = 0) => s.Do("click SubmitButton", "click SubmitButton",
            $"click TextAnswer(Clone)[{a}]", "click SubmitButton", "click SubmitButton", "click SubmitButton",
            "click PictureAnswer(Clone)[1]", "click SubmitButton", "click SubmitButton", "click SubmitButton",
            $"click TextAnswer(Clone)[{a}]", "click SubmitButton", "click SubmitButton");

        /// <summary>From the first VR page through 360 mode and the exercise to the task complete screen;
        /// fix = click every presentation item turned wrong (full score), else Escape ends the time.</summary>
        private static void Vr(Session s, bool fix = false)
        {
            // The two submits pass the two VR info pages, the second being the "Enter VR" page.
            // The 5 s wait lets the exercise start before any item is clicked.
            s.Do("click SubmitButton", "click SubmitButton", "click Button360Mode", "wait 5");
            if (fix)
                foreach (var item in Object.FindObjectsOfType<PresentationItem>().Where(i => !i.CurrentState.correct).ToArray())
                    s.Do("click Items/" + item.name);
            else
                s.Do("key Escape");
            // The 1 s wait lets the end screen appear, and Next leads on to the task complete
            // screen. The 2 s after it lets that screen build.
            s.Do("wait 1", "click EndScreen/Next", "wait 2");
        }

        /// <summary>
        /// Gives null for a topic that has no progress entry yet. J15 relies on this when Promotion
        /// is still locked.
        /// </summary>
        private static ProgressData Progress(string topic) =>
            UIDataController.GetInstance().progressData.FirstOrDefault(p => p.topicName == topic);

        /// <summary>
        /// Read again on every use, so it always reflects the screen the controller currently
        /// holds.
        /// </summary>
        private static BaseUIScene Screen => UIController.GetInstance().currentUIScene;

        [Fact]
        public void J2_StartScreen_ClickRunsItsActionElseFadesSlidesAndGoes()
        {
            var s = new Session();
            s.Do("wait 1");
            Assert.Contains("StartupCanvas/StartScreen(Clone)/StartButton [click]", s.Show());
            // The menu already exists under the start screen. Clicking start runs the start
            // screen's action, which builds a new menu and destroys this one.
            var menu = Screen;
            Assert.IsType<Main>(menu);
            s.Do("click StartButton");
            Assert.DoesNotContain("StartScreen", s.Show());
            // A destroyed Unity object compares equal to null, so this proves the old menu object
            // is gone.
            Assert.True(menu == null);                 // the action (menu) replaced the menu
            Assert.IsType<Main>(Screen);
            Assert.Equal(0, s.Errors);

            s = new Session();
            // Without a click, the fade has finished by 1.2 s. The screen then slides up, and
            // after 5 more seconds the startup canvas is removed and the menu on the main canvas
            // remains.
            s.Do("wait 1.2");
            var start = Session.Find<StartScreen>();
            var rect = (RectTransform)start.transform;
            Assert.True(start.GetComponentInChildren<Valrolia.UI.BaseElements.ImageFader>().IsDone);
            float y = rect.anchoredPosition.y;
            s.Do("wait 2");
            Assert.True(rect.anchoredPosition.y > y);    // slides up
            s.Do("wait 5");
            Assert.DoesNotContain("StartupCanvas", s.Show());
            Assert.Contains("MainCanvas/Main(Clone)/TopicList", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J3_MainMenu_TopicsByProgressLockedDoNothingUnlockedOpenQuiz()
        {
            var s = Start();
            string show = s.Show();
            // Six topic objects appear: the four learning topics, the score overview at index 4
            // and the credits at index 5. Both of the last two are clickable from the start.
            Assert.Equal(6, Object.FindObjectsOfType<Valrolia.UI.ObjectScenes.Main.TopicObject>().Length);
            Assert.Contains("Topic(Clone)[0]/Title \"Presentation\"", show);
            Assert.Contains("Topic(Clone)[0]/Description \"Learn how a tidy, well-filled shelf invites customers to buy.\"", show);
            Assert.Contains("Topic(Clone)[0]/TopicButton/Label \"START LEARNING\"", show);
            Assert.Contains("Topic(Clone)[0]/TopicButton [click]", show);
            Assert.DoesNotContain("Topic(Clone)[0]/Lock", show);
            Assert.Contains("Topic(Clone)[3]/TopicButton [locked]", show);
            Assert.Contains("Topic(Clone)[3]/Lock/LockText \"Complete the previous learning experience to unlock.\"", show);
            Assert.Contains("Topic(Clone)[4]/TopicButton [click]", show);
            Assert.Contains("Topic(Clone)[5]/TopicButton [click]", show);
            var menu = Screen;
            // Clicking a locked topic leaves the same menu as the current screen.
            s.Do("click Topic(Clone)[2]/TopicButton");
            Assert.Same(menu, Screen);
            // After unlocking, the menu is left through the overview and entered again, so its
            // buttons are rebuilt with the new unlocks.
            s.Do("send UI UnlockAll", "click Topic(Clone)[4]/TopicButton", "click OverviewButton");
            Assert.Contains("Topic(Clone)[2]/TopicButton [click]", s.Show());
            Assert.Contains("QUIZ for Signage", s.Do("click Topic(Clone)[2]/TopicButton"));
            Assert.Contains("Quiz(Clone)/Viewport/Content/CoreContainer/CoreTopic \"Signage\"", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J4_Language_PanelSlidesAndDutchRebuildsMenu()
        {
            var s = Start();
            var menu = Screen;
            // The settings click slides the menu 250 units right to reveal the language panel. The
            // 2 s wait lets the slide finish.
            s.Do("click SettingsButton", "wait 2");
            Assert.Equal(250, ((RectTransform)menu.transform).anchoredPosition.x);
            Assert.Contains("LanguagePanel/Dutch [click]", s.Show());
            // Choosing the language already active closes the panel, slides the menu back to 0 and
            // keeps the same menu object.
            s.Do("click LanguagePanel/English", "wait 2");        // the active language
            Assert.Equal(0, ((RectTransform)menu.transform).anchoredPosition.x);
            Assert.DoesNotContain("LanguagePanel", s.Show());
            Assert.Same(menu, Screen);
            // An unknown language name sent straight to the close handler leaves both the menu and
            // the current language unchanged.
            s.Do("send Main(Clone) OnButtonPressCloseLanguage Klingon", "wait 1");
            Assert.Same(menu, Screen);
            Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
            // Switching to Dutch rebuilds the menu with Dutch texts, so the old menu object is
            // destroyed and compares equal to null.
            s.Do("click SettingsButton", "wait 1", "click LanguagePanel/Dutch", "wait 1");
            string show = s.Show();
            Assert.Contains("Topic(Clone)[0]/Title \"Presentatie\"", show);
            Assert.Contains("Topic(Clone)[0]/TopicButton/Label \"BEGIN MET LEREN\"", show);
            Assert.Contains("Topic(Clone)[1]/Lock/LockText \"Voltooi de vorige leerervaring om dit te ontgrendelen.\"", show);
            Assert.True(menu == null);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J5_HeadsetProfileHidesIconsAndOpensUrl_RemovePrefsWipesAndShowsThem()
        {
            var s = Start();
            Assert.Contains("HeadsetProfileButton/NotificationIcon", s.Show());
            // The headset button prints the profile link, stores 1 under "cardboardprofile" and
            // hides the notification icon.
            Assert.Contains("http://wwgc.page.link/BCES", s.Do("click HeadsetProfileButton"));
            Assert.Equal(1, PlayerPrefs.GetInt("cardboardprofile"));
            Assert.DoesNotContain("NotificationIcon", s.Show());
            // The prefs wipe removes the profile and progress keys, so the icon shows again.
            s.Do("click RemovePrefsButton");
            Assert.False(PlayerPrefs.HasKey("cardboardprofile"));
            Assert.False(PlayerPrefs.HasKey("progressData"));
            Assert.Contains("HeadsetProfileButton/NotificationIcon", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J6_Quiz_PagesAnswersScoreStarsAndBack()
        {
            var s = Start();
            // The last question gets an info page too (the host's have none), so its submit must still score.
            var questions = UIDataController.GetInstance().UIDataSets[0].quizData.questions;
            // Giving question 3 an info page checks that its submit still scores when one more
            // page follows it.
            questions[2].infoPage = questions[0].infoPage;
            s.Do("click Topic(Clone)[0]/TopicButton");
            Assert.Contains("StartInfoScreen/TextContainer/Title(Clone)[0] \"About presentation\"", s.Show());
            Assert.Contains("BulletPoint(Clone)[0] \"Turn products to face the front\"", s.Show());
            // The star bar is drawn 0 wide with no score. After the quiz scores 0.8, the bar is
            // 400 wide, and a perfect run shows 500 at J15.
            Assert.Contains("StarBar <Stars> 0x100", s.Show());
            s.Do("click SubmitButton");
            Assert.Contains("CoreBulletPoints \"• A full shelf sells better than a half-empty one\\n• Products", s.Show());
            s.Do("click SubmitButton", "click TextAnswer(Clone)[1]");
            Assert.Contains("TextAnswer(Clone)[1]/RadioOn", s.Show());
            // Clicking answer 1 again clears its radio. Answer 0 is then picked, so the selected
            // flags reach the score.
            s.Do("click TextAnswer(Clone)[1]", "click TextAnswer(Clone)[0]");
            Assert.DoesNotContain("TextAnswer(Clone)[1]/RadioOn", s.Show());
            s.Do("click SubmitButton");
            // After submit, the answers are locked so the result cannot be changed.
            Assert.Contains("TextAnswer(Clone)[0] [locked]", s.Show());
            s.Do("click SubmitButton");
            Assert.Contains("QuestionInfoScreen/TextContainer/Title(Clone)[0] \"Facing\"", s.Show());
            s.Do("click SubmitButton");
            Assert.Contains("QuestionAndAnswers/HelperImage <ShelfHelper>", s.Show());
            s.Do("click PictureAnswer(Clone)[1]", "click SubmitButton");
            string show = s.Show();
            // After a wrong picture pick, the right picture gets a border and the wrong pick gets
            // an overlay.
            Assert.Contains("PictureAnswer(Clone)[0]/Border", show);       // the right one
            Assert.Contains("PictureAnswer(Clone)[1]/Overlay", show);      // the wrong pick
            Assert.Contains("PictureAnswer(Clone)[1] [locked]", show);
            // Answers 0 and 2 on question 3 are both selected, and this submit scores the whole
            // quiz.
            s.Do("click SubmitButton", "click SubmitButton", "click TextAnswer(Clone)[0]", "click TextAnswer(Clone)[2]", "click SubmitButton");
            Assert.Equal(0.8f, Progress("Presentation")[0].ScoreNormal);      // (3 + 1 + 4) / 10 flags right
            // Each Back click unwinds one page, from the last info page through the questions,
            // core and intro to the menu.
            string[] steps = { "\"A tidy shelf\"", "\"Which shelf is presented well?\"", "\"Facing\"",
                "\"What do you do with a product that faces the wrong way?\"", "CoreBulletPoints", "\"About presentation\"", "Main(Clone)/TopicList" };
            foreach (var step in steps)
            {
                s.Do("click BackButton");
                Assert.Contains(step, s.Show());
            }
            // Back to an answered question keeps its result under the question's own key.
            Assert.All(Progress("Presentation")[0].quizState, e => Assert.StartsWith("question:", e.key));
            // Reopening the topic shows the saved 0.8 score as a 400-wide star bar.
            s.Do("click Topic(Clone)[0]/TopicButton");
            Assert.Contains("StarBar <Stars> 400x100", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J7_QuizEnd_VrPagesEnterVr_NullExerciseTaskComplete()
        {
            var s = Start();
            s.Do("click Topic(Clone)[0]/TopicButton");
            // Topic 0 has a VR exercise, so the quiz end leads to its two VR pages and then to the
            // VR screen with the mode choice.
            Quiz(s);
            Assert.Contains("QuestionInfoScreen/TextContainer/Title(Clone)[0] \"The presentation exercise\"", s.Show());
            s.Do("click SubmitButton");
            Assert.Contains("QuestionInfoScreen/TextContainer/Title(Clone)[0] \"Watch out\"", s.Show());
            Assert.Contains("SubmitButton/Label \"Enter VR\"", s.Show());
            s.Do("click SubmitButton");
            Assert.IsType<VirtualReality>(Screen);
            Assert.Contains("VirtualReality(Clone)/ContainerModeSelect/Button360Mode [click]", s.Show());
            Assert.Equal(0, s.Errors);

            s = Start();
            // Customer Service is opened after unlocking everything and rebuilding the menu. Its
            // quiz ends directly on the task complete screen.
            s.Do("send UI UnlockAll", "click Topic(Clone)[4]/TopicButton", "click OverviewButton", "click Topic(Clone)[3]/TopicButton");
            Quiz(s);
            Assert.IsType<TaskCompleteScreen>(Screen);
            Assert.Contains("CompletionScreen(Clone)/Topic \"Customer Service\"", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J15_TaskComplete_ResultThresholdUnlockNextAndRepeat()
        {
            var s = Start();
            s.Do("click Topic(Clone)[0]/TopicButton");
            // A score of 0.3 stays under the 0.4 pass mark. The topic stays incomplete, the next
            // topic stays locked and Next is not clickable.
            Quiz(s, 1);                                  // 0.3, below the threshold 0.4
            Vr(s);
            string show = s.Show();
            Assert.Contains("CompletionScreen(Clone)/PerformanceText \"Keep practising\"", show);
            Assert.Contains("CompletionScreen(Clone)/NextButton [locked]", show);
            Assert.False(Progress("Presentation").completed);
            // No Promotion entry exists yet, so the null from Progress counts as not unlocked.
            Assert.False(Progress("Promotion")?.unlocked ?? false);
            s.Do("click RepeatButton");
            Assert.IsType<Main>(Screen);

            s.Do("click Topic(Clone)[0]/TopicButton");
            Quiz(s);
            // With every wrong item fixed, the run earns a perfect result, a highscore above 1000
            // coins and a full 500-wide star bar.
            Vr(s, fix: true);
            show = s.Show();
            var last = Progress("Presentation").ExerciseScoreData.Last();
            Assert.True(last.coinsHighscore > 1000);
            Assert.Contains("CompletionScreen(Clone)/Topic \"Presentation\"", show);
            Assert.Contains("CompletionScreen(Clone)/PerformanceText \"Perfect!\"", show);
            Assert.Contains("CompletionScreen(Clone)/PerformanceSubText \"You have mastered this topic. On to the next one!\"", show);
            // The coins are shown with invariant group separators, for example 1234 as "1,234".
            Assert.Contains($"CompletionScreen(Clone)/CoinCounter \"{last.coinsHighscore.ToString("N0", CultureInfo.InvariantCulture)}\"", show);
            Assert.Contains("CompletionScreen(Clone)/Stars <Stars> 500x100", show);
            Assert.Contains("CompletionScreen(Clone)/NextButton [click]", show);
            Assert.True(Progress("Presentation").completed);
            Assert.True(Progress("Promotion").unlocked);
            // Next on a passed topic opens the following topic's quiz. The chain goes Promotion,
            // then Signage, then Customer Service.
            Assert.Contains("QUIZ for Promotion", s.Do("click NextButton"));
            Quiz(s);
            Vr(s);
            Assert.Contains("QUIZ for Signage", s.Do("click NextButton"));
            Quiz(s);
            Vr(s);
            Assert.Contains("QUIZ for Customer Service", s.Do("click NextButton"));
            // As the last topic, Customer Service labels Next "To Scoreview", and Next opens the
            // score overview.
            Quiz(s);                                     // 7/9, rounded to 0.8
            show = s.Show();
            Assert.Contains("CompletionScreen(Clone)/PerformanceText \"Great job\"", show);
            Assert.Contains("CompletionScreen(Clone)/Stars <Stars> 400x100", show);
            Assert.Contains("CompletionScreen(Clone)/NextButton/Label \"To Scoreview\"", show);
            Assert.True(Progress("Customer Service").completed);
            s.Do("click NextButton");
            Assert.IsType<ScoreOverview>(Screen);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J16_ScoreOverview_RowsResetPopupCancelConfirmAndBack()
        {
            var s = Start();
            // Switching to Dutch first makes the overview rows show the localized topic titles.
            s.Do("click SettingsButton", "wait 1", "click LanguagePanel/Dutch", "wait 1", "click Topic(Clone)[0]/TopicButton");
            Quiz(s);
            Vr(s, fix: true);
            int coins = Progress("Presentation").ExerciseScoreData.Last().coinsCollected;
            string c = coins.ToString("N0", CultureInfo.InvariantCulture);
            // Repeat returns to the menu, and topic 4 opens the score overview.
            s.Do("click RepeatButton", "click Topic(Clone)[4]/TopicButton");
            string show = s.Show();
            Assert.Contains("ScoreRow(Clone)[0]/Title \"Presentatie\"", show);
            Assert.Contains("ScoreRow(Clone)[0]/Stars <Stars> 500x100", show);
            Assert.Contains($"ScoreRow(Clone)[0]/Coins \"{c}\"", show);
            Assert.Contains("ScoreRow(Clone)[1]/Title \"Promotie\"", show);
            // Promotion was unlocked by the perfect run but has no score yet, so its bar is empty.
            Assert.Contains("ScoreRow(Clone)[1]/Stars <Stars> 0x100", show);
            Assert.Contains("OverallScore/Stars <Stars> 200x100", show);     // (1 + 0) / 2
            Assert.Contains($"OverallScore/Coins \"{c}\"", show);
            Assert.Contains("TopPerformanceText \"On your way\"", show);
            s.Do("click ResetButton");
            Assert.Contains("ResetConfirmation/Question \"Reset all progress?\"", s.Show());
            // Cancel closes the confirmation and keeps every row.
            s.Do("click ResetCancelButton");
            Assert.DoesNotContain("ResetConfirmation", s.Show());
            Assert.Contains("ScoreRow(Clone)[0]", s.Show());
            // Confirming the reset empties the progress list. The overview then shows no rows, the
            // empty-state texts, 0 coins and an empty star bar.
            s.Do("click ResetButton", "click ResetConfirmButton");
            show = s.Show();
            Assert.Empty(UIDataController.GetInstance().progressData);
            Assert.DoesNotContain("ScoreRow(Clone)", show);
            Assert.DoesNotContain("ResetConfirmation", show);
            Assert.Contains("TopPerformanceText \"Just getting started\"", show);
            Assert.Contains("BottomPerformanceText \"Complete the learning experiences to fill your score overview.\"", show);
            Assert.Contains("OverallScore/Coins \"0\"", show);
            Assert.Contains("OverallScore/Stars <Stars> 0x100", show);      // no rows: 0, not 0/0
            // The overview button goes back to the main menu.
            s.Do("click OverviewButton");
            Assert.IsType<Main>(Screen);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J17_Credits_TitleParagraphsAndBack()
        {
            var s = Start();
            // Topic 5 opens the credits. Titles and bodies are numbered separately in the order
            // they appear.
            s.Do("click Topic(Clone)[5]/TopicButton");
            string show = s.Show();
            Assert.Contains("Credits(Clone)/InfoScreen/TextContainer/Title(Clone)[0] \"Credits\"", show);
            Assert.Contains("Title(Clone)[1] \"Made by\"", show);
            Assert.Contains("Body(Clone)[0] \"Valrolia, retail training in virtual reality.\"", show);
            Assert.Contains("Title(Clone)[2] \"Thanks to\"", show);
            Assert.Contains("Body(Clone)[1] \"The shop staff who tried every exercise and told us what to improve.\"", show);
            // Back returns to the menu and removes the credits screen.
            s.Do("click BackButton");
            Assert.IsType<Main>(Screen);
            Assert.DoesNotContain("Credits(Clone)", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J18_Progress_SurvivesRestart_ClearProgressAndUnlockAll()
        {
            var s = Start();
            s.Do("click Topic(Clone)[0]/TopicButton");
            Quiz(s);
            // The quiz score is kept without playing VR. Home, unlock all and quit then end this
            // session with its state on file.
            s.Do("click HomeButton", "send UI UnlockAll", "quit");
            Assert.Equal(0, s.Errors);

            // A new session with the same prefs path loads the 0.7 score and the unlocks.
            s = new Session(0, s.Prefs);
            s.Do("wait 1");
            Assert.Equal(0.7f, Progress("Presentation")[0].ScoreNormal);
            Assert.Contains("Topic(Clone)[3]/TopicButton [click]", s.Show());
            // Clearing progress and rebuilding the menu through the overview locks topic 1 again
            // before quitting.
            s.Do("click StartButton", "send UI ClearProgress", "click Topic(Clone)[4]/TopicButton", "click OverviewButton", "quit");
            Assert.Empty(UIDataController.GetInstance().progressData);
            Assert.Contains("Topic(Clone)[1]/TopicButton [locked]", s.Show());
            Assert.Equal(0, s.Errors);

            // A third session on the same file still shows topic 1 locked, so the cleared progress
            // was what got stored.
            s = new Session(0, s.Prefs);
            s.Do("wait 1");
            Assert.Contains("Topic(Clone)[1]/TopicButton [locked]", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J19_UiDemo_KeysSwitchScreensStartClickAndTopicLeadOn()
        {
            // Scene 2 is the UI demo, whose menu lists demo topics with only the first one
            // unlocked.
            var s = new Session(2);
            s.Do("wait 1", "click MainCanvas/StartScreen(Clone)/StartButton");
            string show = s.Show();
            Assert.Contains("Topic(Clone)[0]/Title \"Demo topic one\"", show);
            Assert.Contains("Topic(Clone)[0]/TopicButton [click]", show);
            Assert.Contains("Topic(Clone)[1]/TopicButton [locked]", show);
            s.Do("click Topic(Clone)[0]/TopicButton");
            Assert.IsType<Quiz>(Screen);
            (string key, System.Type screen)[] keys = { ("Alpha3", typeof(StartScreen)), ("Alpha4", typeof(VirtualReality)),
                ("Alpha5", typeof(TaskCompleteScreen)), ("Alpha1", typeof(Main)), ("Alpha2", typeof(Quiz)) };
            // Each number key switches the controller to a given screen type, in the order listed.
            foreach (var (key, screen) in keys)
            {
                s.Do("key " + key);
                Assert.IsType(screen, Screen);
            }
            // Alpha0 clears the current screen, so only the background line stays under the main
            // canvas.
            s.Do("key Alpha0");
            Assert.Null(UIController.GetInstance().currentUIScene);
            Assert.Equal("MainCanvas/Background <MenuBackground>", s.Show().Split('\n').Single(l => l.StartsWith("MainCanvas")));
            // Alpha3 brings the start screen back. After 0.1 s its start button leads to the main
            // menu again.
            s.Do("key Alpha3", "wait 0.1", "click MainCanvas/StartScreen(Clone)/StartButton");
            Assert.IsType<Main>(Screen);
            Assert.Equal(0, s.Errors);
        }
    }
}
