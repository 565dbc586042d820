/*
 * Drives the app end to end through a scripted Session and checks the VR exercises. Commands go
 * through `Do`, which returns a log that tests parse or search. `Line` returns a shown element's
 * text or null, `Show` returns the whole shown tree as text, and `Errors` counts errors. `ToVr`
 * walks from the start screen to a topic's VR mode select. The tests then read three things: the
 * XR device state, the active exercise from the ExerciseController, and score records in the
 * UIDataController's progress data. Each test builds its own Session, and some tests rebuild it
 * mid-way to start again from the beginning.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;
using Valrolia.Controllers;
using Valrolia.Controllers.UIData;
using Valrolia.Exercises;
using Valrolia.Exercises.Presentation;
using Valrolia.Exercises.Promotion;
using Valrolia.Exercises.Signage;
using Valrolia.Exercises.VR;
using Xunit;

namespace Valrolia.Tests
{
    /// <summary>The VR jobs J8–J14: mode select, exercise frame, the three exercises, customers, moving.</summary>
    public class VrJobTests
    {
        /// <summary>
        /// From the start to topic's VR mode select through its quiz (topics past 0 unlocked by
        /// `send UI UnlockAll`); with a mode, that mode is clicked and the 3-2-1 count waited out.
        /// </summary>
        private static Session ToVr(int topic, string mode = null)
        {
            var s = new Session();
            s.Do("wait 1");
            // Unlocking comes before StartButton, so locked topics past 0 are clickable once the
            // topic list appears.
            if (topic > 0) s.Do("send UI UnlockAll");
            // Past the loading scene, which takes what is made without a parent when it unloads.
            s.Do("click StartButton", "wait 10", $"click Topic(Clone)[{topic}]/TopicButton", "click SubmitButton", "click SubmitButton",
                "click TextAnswer(Clone)[0]", "click SubmitButton", "click SubmitButton", "click SubmitButton",
                "click PictureAnswer(Clone)[0]", "click SubmitButton", "click SubmitButton", "click SubmitButton",
                "click TextAnswer(Clone)[0]", "click SubmitButton", "click SubmitButton", "click SubmitButton", "click SubmitButton");
            // `mode` is the button name used as the click target, e.g. "Button360Mode". The 4 s
            // wait covers the 3-2-1 count, so the exercise is running when this returns.
            if (mode != null) s.Do("click " + mode, "wait 4");
            return s;
        }

        /// <summary>
        /// Looked up anew on each read, so after Repeat or a new Session it refers to whatever
        /// exercise is active at that moment.
        /// </summary>
        private static BaseExercise Active => Session.Find<ExerciseController>().ActiveExercise;

        /// <summary>
        /// Tests take `ExerciseScoreData.Count` before an exercise ends and expect exactly one more
        /// entry afterwards.
        /// </summary>
        private static ProgressData Progress => UIDataController.GetInstance().currentProgressData;

        /// <summary>Waits until the customer planned for `at` s appears and returns it.</summary>
        private static CustomerBehaviour NextCustomer(Session s, int at)
        {
            // Lands 0.2 s before the planned second. For example, with at = 40 and TimePast = 12.5
            // it waits 27.3 s, reaching 39.8. No customer may exist yet, and the next 0.4 s (to
            // 40.2) must log "40: customer interrupt!".
            s.Do("wait " + (at - Active.TimePast - 0.2f).ToString(CultureInfo.InvariantCulture));
            Assert.Null(Session.Find<CustomerBehaviour>());
            Assert.Contains($"{at}: customer interrupt!", s.Do("wait 0.4"));
            return Session.Find<CustomerBehaviour>();
        }

        /// <summary>Clicks the shown customer's right answer (from Customer.json) or a wrong one.</summary>
        private static void Answer(Session s, bool right)
        {
            string[] rightAnswers = { "I will walk you to them", "Let me check the price tag" };
            // Takes the first of the three answers whose label contains a right phrase exactly
            // when `right` is true. With right = false it picks the first label holding neither
            // phrase. `First` throws if no answer fits.
            int k = Enumerable.Range(0, 3).First(i => rightAnswers.Any(s.Line($"Answer{i}/Label").Contains) == right);
            s.Do($"click QuestionPanel/Answer{k}");
        }

        /// <summary>
        /// Turns a log line such as "Interrupts planned for: [40,70]" into {40, 70}. An empty list
        /// or a missing line yields "", which `int.Parse` rejects with a FormatException.
        /// </summary>
        private static int[] Planned(string log) =>
            Regex.Match(log, @"Interrupts planned for: \[(.*)\]").Groups[1].Value.Split(',').Select(int.Parse).ToArray();

        [Fact]
        public void J8_VrModeSelect_SwitchesDeviceOpensLinkedExerciseAndBacksOut()
        {
            var s = ToVr(0);
            // Leaving before a mode is chosen returns to the quiz, whose SubmitButton is shown
            // again, and removes the mode select.
            s.Do("click VirtualReality(Clone)/BackButton");        // back before a mode
            Assert.NotNull(s.Line("Quiz(Clone)/SubmitButton"));
            Assert.Null(s.Line("ContainerModeSelect/Button360Mode"));
            Assert.Equal(0, s.Errors);

            s = ToVr(0);
            s.Do("click ButtonVrMode");                              // the headset device loads at the frame's end
            Assert.Equal("cardboard", XRSettings.loadedDeviceName);
            s.Do("click VirtualReality(Clone)/BackButton", "wait 0.1"); // back after a mode
            // Leaving after a mode turns XR off, unloads the device, shows the mode select again
            // and stops the exercise.
            Assert.False(XRSettings.enabled);
            Assert.Equal("", XRSettings.loadedDeviceName);
            Assert.NotNull(s.Line("ContainerModeSelect/Button360Mode"));
            Assert.False(Active.Running);

            // The short wait lets `XRSettings.enabled` turn true after the device loads.
            // ExerciseLinkID follows the topic: "0" here and "1" for topic 1.
            s.Do("click ButtonVrMode", "wait 0.1");
            Assert.Equal("cardboard", XRSettings.loadedDeviceName);
            Assert.True(XRSettings.enabled);
            Assert.Equal("0", Active.ExerciseLinkID);
            Assert.True(Active.gameObject.activeInHierarchy && Active.Running);
            // MainCanvas is absent from the shown tree while an exercise runs, in both VR and 360
            // mode.
            Assert.DoesNotContain("MainCanvas", s.Show());
            Assert.Equal(0, s.Errors);

            s = ToVr(1, "Button360Mode");
            Assert.False(XRSettings.enabled);
            Assert.Equal("1", Active.ExerciseLinkID);
            Assert.True(Active.Running);
            Assert.DoesNotContain("MainCanvas", s.Show());
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J9_ExerciseFrame_CountsRunsWarnsEndsAndRepeatsOrLeaves()
        {
            var s = ToVr(0);
            s.Do("click ButtonVrMode", "wait 0.5");
            // Half a second in, the counter still shows 3 and no reticle pointer exists yet.
            Assert.NotNull(s.Line("PlayerUI/Counter/3"));
            Assert.Null(Session.Find<GvrReticlePointer>());

            // After 4 s in all the count is over: the HUD and reticle appear, and the warning
            // clock is not yet shown.
            s.Do("wait 3.5");
            Assert.NotNull(s.Line("HudPoint/ScoreHud(Clone)/Value"));
            Assert.NotNull(s.Line("HudPoint/TimeHud(Clone)/Value"));
            Assert.NotNull(Session.Find<GvrReticlePointer>());
            Assert.Null(s.Line("CountDown/Clock"));
            float left = Active.TimeLeft;
            string text = s.Line("Portrait/TimeText"), hud = s.Line("TimeHud(Clone)/Value");
            s.Do("wait 1");
            // One second of waiting drains about one second of TimeLeft; the 0.9–1.1 range allows
            // for frame steps. Both time texts must change too.
            Assert.InRange(left - Active.TimeLeft, 0.9f, 1.1f);
            Assert.NotEqual(text, s.Line("Portrait/TimeText"));
            Assert.NotEqual(hud, s.Line("TimeHud(Clone)/Value"));

            // Waits until TimeLeft drops below 9.5, past the 10 s warning point, answering any
            // customer who shows up along the way.
            while (Active.TimeLeft > 9.5f)
            {
                s.Do("wait 0.5");
                if (s.Line("StartPanel/HelpButton") == null) continue;
                s.Do("click HelpButton");
                Answer(s, true); // helped: an ignore penalty (-5 s) could jump over the 10 s mark
            }
            Assert.NotNull(s.Line("CountDown/Clock"));
            // The warning clock shows and an AudioSource under the Player plays the "TimeWarning"
            // clip.
            Assert.Contains(Session.Find<Player>().GetComponentsInChildren<AudioSource>(), a => a.isPlaying && a.clip?.name == "TimeWarning");

            int entries = Progress.ExerciseScoreData.Count;
            s.Do("key Escape", "wait 0.1");
            Assert.False(Active.Running);
            Assert.Equal(entries + 1, Progress.ExerciseScoreData.Count);
            var e = Progress.ExerciseScoreData.Last();
            var show = s.Show();
            Assert.Contains("EndScreen/Score/Title \"Presentation\"", show);
            // Stars are the normal score rounded to fifths, times 500. For example, ScoreNormal
            // 0.47 gives Math.Round(2.35) = 2, and 500 * 2 / 5 = 200, shown as "200x100". Coins
            // use invariant N0, e.g. 1234 becomes "1,234".
            Assert.Contains($"EndScreen/Score/Stars <Stars> {500 * Math.Round(e.ScoreNormal * 5) / 5}x100", show);
            Assert.Contains($"EndScreen/Score/Coins \"{e.coinsCollected.ToString("N0", CultureInfo.InvariantCulture)}\"", show);

            // Repeat restarts the same exercise with a new count and clears the end screen.
            s.Do("click Repeat", "wait 0.5");
            Assert.True(Active.Running);
            Assert.Null(s.Line("EndScreen/Score/Title"));
            Assert.NotNull(s.Line("PlayerUI/Counter/3"));

            // Next after an ended exercise turns XR off and opens the completion screen.
            s.Do("wait 4", "key Escape", "wait 0.1", "click Next", "wait 0.1");
            Assert.False(XRSettings.enabled);
            Assert.NotNull(s.Line("CompletionScreen(Clone)/Topic"));
            Assert.Equal(0, s.Errors);

            // An exercise set up without a start position still starts and runs its clock.
            s = ToVr(0);
            // Clears the private `startPosition` field of exercise "0" by reflection before the
            // mode click, so the exercise starts without one.
            typeof(BaseExercise).GetField("startPosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(Session.Find<ExerciseController>().GetExercise("0"), null);
            s.Do("click Button360Mode", "wait 4.5");
            Assert.True(Active.Running && Active.TimePast > 0);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J10_Presentation_FixingWrongItemsScoresAndEndsAtOnce()
        {
            var s = ToVr(0, "Button360Mode");
            var items = UnityEngine.Object.FindObjectsOfType<PresentationItem>();
            // Three items start in a wrong state, so the counter reads 0/3.
            var wrong = items.Where(i => !i.CurrentState.correct).ToList();
            Assert.Equal(3, wrong.Count);
            Assert.Contains("FixedCounter/Text \"0/3\"", s.Show());

            // The feedback is read before the click, because the click changes CurrentState to the
            // corrected state.
            string feedback = wrong[0].CurrentState.feedback;
            // Fixing a wrong item gives +100, shows its feedback, adds a Reward under the item and
            // moves the counter to 1/3.
            s.Do($"click Items/{wrong[0].name}");
            Assert.True(wrong[0].CurrentState.correct);
            Assert.Equal(100, Active.CurrentScore);
            var show = s.Show();
            Assert.Contains($"MessageBox/Text \"{feedback}\"", show);
            Assert.Contains($"Items/{wrong[0].name}/Reward(Clone)", show);
            Assert.Contains("FixedCounter/Text \"1/3\"", show);

            // Clicking an item that is already right costs 50, so the score goes from 100 to 50.
            s.Do($"click Items/{items.First(i => !wrong.Contains(i)).name}");
            Assert.Equal(50, Active.CurrentScore);
            int entries = Progress.ExerciseScoreData.Count;
            // Fixing the last two ends the exercise at once. ScoreNormal is still 1 despite the
            // earlier penalty.
            s.Do($"click Items/{wrong[1].name}", $"click Items/{wrong[2].name}");
            Assert.False(Active.Running);
            Assert.Equal(entries + 1, Progress.ExerciseScoreData.Count);
            Assert.Equal(1f, Progress.ExerciseScoreData.Last().ScoreNormal);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J11_Promotion_RightProductFacingFrontIsPlacedOthersFall()
        {
            var s = ToVr(1, "Button360Mode");
            Assert.Equal("1", Active.ExerciseLinkID);
            // The single product not yet placed; `Single` throws if there is none or more than
            // one.
            PromotionProduct Current() => UnityEngine.Object.FindObjectsOfType<PromotionProduct>().Single(p => !p.Placed);
            while (Current().ProductID != ProductID.Correct) s.Do("click DiscardButton");
            while (Current().RotationState != ProductRotationState.Correct) s.Do("click RotateButton");
            var placed = Current();
            // The 1.5 s wait lets the placed product reach the grid's bottom-left corner; the
            // placement scores +100.
            s.Do("click Column0", "wait 1.5");
            Assert.Equal(100, Active.CurrentScore);
            Assert.Contains("MessageBox/Text \"Well placed!\"", s.Show());
            Assert.True(Session.Find<PromotionExercise>().GridBottomLeftCorner.position == placed.transform.position);

            var falling = Current();
            // If the next product happens to be right and facing front, one rotation makes it
            // wrong so that it falls.
            if (falling.ProductID == ProductID.Correct && falling.RotationState == ProductRotationState.Correct) s.Do("click RotateButton");
            s.Do("click Column0", "wait 1.5");
            // Unity's overloaded == makes a destroyed object equal null, so this shows the fallen
            // product was destroyed; `Assert.Null` checks the plain reference instead. The score
            // drops 50, to 50.
            Assert.True(falling == null);
            Assert.Equal(50, Active.CurrentScore);
            Assert.True(placed != null);

            int entries = Progress.ExerciseScoreData.Count;
            s.Do("key Escape", "wait 0.1");
            Assert.False(Active.Running);
            // Ending early takes 500 from the 50 held, giving -450.
            Assert.Equal(-450, Active.CurrentScore);
            Assert.Equal(entries + 1, Progress.ExerciseScoreData.Count);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J12_Signage_DueLabelsShownPlacedAndNextStage()
        {
            var s = ToVr(2, "Button360Mode");
            var ex = Session.Find<SignageExercise>();
            // Expected cents per product, as two-digit text with a leading zero ("05").
            var cents = new Dictionary<string, string> { { "Coffee", "99" }, { "Tea", "49" }, { "Sugar", "05" }, { "Cookies", "79" } };
            var show = s.Show();
            // Checks only those Stage1 tags that are shown.
            foreach (var c in cents.Where(c => show.Contains($"Stage1/{c.Key}/Tag/Cents")))
                Assert.Contains($"Stage1/{c.Key}/Tag/Cents \"{c.Value}\"", show);

            var first = ex.ActiveProduct;
            // Clicking the Wrong spot of the active product costs 100, keeps the same product
            // active and explains the mistake.
            s.Do($"click Stage1/{first.name}/Wrong");
            Assert.Equal(-100, Active.CurrentScore);
            Assert.Equal(first, ex.ActiveProduct);
            Assert.Contains("MessageBox/Text \"Right product, but the label goes right under it.\"", s.Show());
            for (int i = 0; i < 2; i++)
            {
                var p = ex.ActiveProduct;
                show = s.Show();
                Assert.Contains($"DueProductDisplay/Text \"{p.ProductID}\"", show);
                Assert.Contains($"NewLabel/Cents \"{cents[p.ProductID]}\"", show);
                // The due display is red for the first product and white for the second.
                Assert.Equal(i == 0 ? Color.red : Color.white, Session.Find<SignageDisplay>().GetComponent<Image>().color);
                Assert.DoesNotContain($"Stage1/{p.name}/Tag/Name", show);
                float left = Active.TimeLeft;
                s.Do($"click Stage1/{p.name}/Correct");
                Assert.Contains($"/Label/PriceCents \"{cents[p.ProductID]}\"", s.Show());
                // Each right placement adds 200: from -100 to 100, then to 300. The first makes
                // the product's name tag appear; the second raises TimeLeft by about 30 s.
                Assert.Equal(100 + 200 * i, Active.CurrentScore);
                if (i == 0) Assert.Contains($"Stage1/{p.name}/Tag/Name", s.Show());
                else Assert.InRange(Active.TimeLeft - left, 29.9f, 30f);
            }
            show = s.Show();
            // After both placements Stage2 replaces Stage1 in the shown tree.
            Assert.Contains("Stage2/", show);
            Assert.DoesNotContain("Stage1/", show);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J13_Customers_AppearAskAndRewardOrPenalise()
        {
            var s = ToVr(0);
            // The plan is read from the log of the mode click; 3.5 s more ends the count.
            int[] at = Planned(s.Do("click Button360Mode"));
            s.Do("wait 3.5");
            var customer = NextCustomer(s, at[0]);
            // The customer stands on the one CustomerPoint next to the player's position.
            var spot = Session.Find<Player>().CurrentPosition.Neighbours.OfType<CustomerPoint>().Single();
            Assert.True(spot.transform.position == customer.transform.position);
            s.Do("wait 0.2");
            Assert.Contains("MessageBox/Text \"Customer needs help\"", s.Show());
            // Turning the camera to a 90° yaw must turn the customer's billboard to about 90°
            // within one short wait.
            Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
            s.Do("wait 0.1");
            Assert.InRange(customer.GetComponentInChildren<Util.BillboardBehaviour>().transform.eulerAngles.y, 89.9f, 90.1f);

            // The triggers are taken before the question opens. While it is open they are
            // disabled, the exercise is paused, and a 1 s wait leaves TimeLeft unchanged.
            var triggers = UnityEngine.Object.FindObjectsOfType<PresentationItem>().Select(i => i.GetComponent<EventTrigger>()).ToList();
            s.Do("click HelpButton");
            Assert.True(Active.Paused);
            Assert.All(triggers, t => Assert.False(t.enabled));
            var show = s.Show();
            Assert.Matches(@"QuestionPanel/QuestionText "".+""", show);
            Assert.Equal(3, show.Split('\n').Count(l => Regex.IsMatch(l, @"QuestionPanel/Answer\d/Label "".+""")));
            float left = Active.TimeLeft;
            int score = Active.CurrentScore;
            s.Do("wait 1");
            Assert.Equal(left, Active.TimeLeft);
            Answer(s, true);
            Assert.False(Active.Paused);
            Assert.All(triggers, t => Assert.True(t.enabled));
            // A right answer unpauses the exercise, gives +300 and 10 s, and shows the success
            // panel; the customer is gone 5.1 s later.
            Assert.Equal(score + 300, Active.CurrentScore);
            Assert.InRange(Active.TimeLeft - left, 9.9f, 10f);
            Assert.NotNull(s.Line("SuccesPanel/Message"));
            s.Do("wait 5.1");
            Assert.True(customer == null);

            customer = NextCustomer(s, at[1]);
            left = Active.TimeLeft;
            score = Active.CurrentScore;
            // Ignoring the second customer for 10 s costs 200. Time falls by 15 s: the 10 s waited
            // plus a 5 s penalty.
            s.Do("wait 10");
            Assert.Equal(score - 200, Active.CurrentScore);
            Assert.InRange(left - Active.TimeLeft, 14.9f, 15.1f);
            Assert.NotNull(s.Line("FailedPanel/Message"));
            s.Do("wait 5.1");
            Assert.True(customer == null);

            // Waits out the rest of the time so the exercise ends, then reads a new plan from
            // Repeat's log.
            s.Do("wait " + (Active.TimeLeft + 0.5f).ToString(CultureInfo.InvariantCulture));
            at = Planned(s.Do("click Repeat"));
            s.Do("wait 3.5");
            customer = NextCustomer(s, at[0]);
            left = Active.TimeLeft;
            score = Active.CurrentScore;
            s.Do("click HelpButton");
            // A wrong answer unpauses the exercise, costs 100 and 5 s (up to 5.1 with elapsed
            // frames), and shows the failed panel.
            Answer(s, false);
            Assert.False(Active.Paused);
            Assert.Equal(score - 100, Active.CurrentScore);
            Assert.InRange(left - Active.TimeLeft, 5f, 5.1f);
            Assert.NotNull(s.Line("FailedPanel/Message"));
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void J14_Moving_GlidesToClickedPointAndShowsItsNeighbours()
        {
            var s = ToVr(0, "Button360Mode");
            var player = Session.Find<Player>();
            var spot = player.CurrentPosition.Neighbours.OfType<CustomerPoint>().Single();
            // `Single` requires exactly one neighbour besides the customer spot.
            var wall = player.CurrentPosition.Neighbours.Single(n => n != spot);
            // Only points next to the current position are shown: BackWall is, Entrance is not.
            Assert.NotNull(s.Line("Points/PresentationBackWall"));
            Assert.Null(s.Line("Points/PresentationEntrance"));
            Vector3 from = player.transform.position, to = wall.transform.position;

            s.Do("click Points/PresentationBackWall", "wait 0.2");
            // After 0.2 s the player is strictly between start and target in z, so the move is a
            // glide rather than a jump.
            Assert.InRange(player.transform.position.z, Math.Min(from.z, to.z) + 0.01f, Math.Max(from.z, to.z) - 0.01f);
            s.Do("wait 3");
            // After 3 s the player is within 0.02 of the target in x and z, and the shown points
            // swap.
            Assert.InRange(player.transform.position.x - to.x, -0.02f, 0.02f);
            Assert.InRange(player.transform.position.z - to.z, -0.02f, 0.02f);
            Assert.NotNull(s.Line("Points/PresentationEntrance"));
            Assert.Null(s.Line("Points/PresentationBackWall"));

            s.Do("click Points/PresentationEntrance", "wait 3");
            Assert.NotNull(s.Line("Points/PresentationBackWall"));
            Assert.Null(s.Line("Points/PresentationEntrance"));
            // Moving back swaps the points again, and the customer spot stays inactive.
            Assert.False(spot.gameObject.activeSelf);
            Assert.Equal(0, s.Errors);
        }
    }
}
