/*
 * Drives the game by typed commands into each topic's VR exercise and checks grading, the
 * promotion grid, signage stages, customer help and interruption planning. Enter clicks from the
 * start through the topic's quiz into 360 mode and waits until the exercise clock moves. Ready,
 * Place, Current, LabelPath and StageProducts then find the one unplaced product or the stage
 * products, so tests can act on the object in play. Says, Help and LastEntry read the HUD text,
 * the customer panel and the newest saved score. Every test ends by asserting that the session
 * logged no errors.
 */
using System;
using System.Linq;
using UnityEngine;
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
    /// <summary>The rules the VR exercise jobs (J10-J13) rest on: grades, rounds, stages, customers, time.</summary>
    public class ExerciseRuleTests
    {
        /// <summary>From the start through the topic's quiz into 360 mode, until the exercise clock runs.</summary>
        static (Session s, T ex, string log) Enter<T>(int topic, Action beforeMode = null) where T : BaseExercise
        {
            // A new session resets the engine and seeds the random generator with 7, so spawns and
            // picks repeat from run to run and the discard loops below end the same way each time.
            var s = new Session();
            // Past the loading scene, which takes what is made without a parent when it unloads.
            s.Do("wait 1", "send UI UnlockAll", "click StartButton", "wait 10", $"click Topic(Clone)[{topic}]/TopicButton",
                "click SubmitButton", "click SubmitButton", "click TextAnswer(Clone)[0]", "click SubmitButton", "click SubmitButton",
                "click SubmitButton", "click PictureAnswer(Clone)[0]", "click SubmitButton", "click SubmitButton", "click SubmitButton",
                "click TextAnswer(Clone)[0]", "click SubmitButton", "click SubmitButton", "click SubmitButton", "click SubmitButton");
            // The hook runs after the quiz but before the mode click. The interruption test uses
            // it to set a private field on the exercise, so the output of the following click
            // reflects the changed request.
            beforeMode?.Invoke();
            // Only the mode click's output is kept, because that is where the interruption test
            // looks for the planned times.
            var log = s.Do("click Button360Mode");
            // With T as BaseExercise, this returns whichever exercise the chosen topic put in the
            // scene.
            var ex = Session.Find<T>();
            // Polls at most 100 steps of 0.1 s, which is 10 s of game time, until TimePast leaves
            // zero. If the clock never starts, the loop still ends and the caller gets an exercise
            // whose clock has not moved.
            for (int i = 0; i < 100 && ex.TimePast == 0; i++) s.Do("wait 0.1");
            return (s, ex, log);
        }

        /// <summary>
        /// Single throws unless exactly one product is unplaced, so every helper here relies on one
        /// spawned product at a time.
        /// </summary>
        static PromotionProduct Current() => UnityEngine.Object.FindObjectsOfType<PromotionProduct>().Single(p => !p.Placed);

        /// <summary>Discards and rotates until the spawned product is the right one facing front, then drops it.</summary>
        static void Ready(Session s)
        {
            // Gives up after 200 discards even if the product is still wrong. The rotation loop
            // that follows has no such cap and only ends once the front faces the right way.
            for (int i = 0; i < 200 && Current().ProductID != ProductID.Correct; i++) s.Do("click DiscardButton");
            while (Current().RotationState != ProductRotationState.Correct) s.Do("click RotateButton");
        }

        /// <summary>
        /// Place leaves the product ready, drops it into the column and waits 1 s so the placement
        /// settles before the next product is read.
        /// </summary>
        static void Place(Session s, int column)
        {
            Ready(s);
            s.Do($"click Column{column}", "wait 1");
        }

        static SignageProduct[] StageProducts() => UnityEngine.Object.FindObjectsOfType<SignageProduct>();

        /// <summary>
        /// The product's parent is the stage object, for example a path starting with "Stage2/".
        /// Clicks append "/Correct" to this path to hit the product's label.
        /// </summary>
        static string LabelPath(SignageProduct p) => p.transform.parent.name + "/" + p.name;

        /// <summary>Whether the HUD message box shows the text within a few seconds (messages queue up).</summary>
        static bool Says(Session s, string text)
        {
            // 60 checks 0.1 s apart give the queued messages up to 6 s to reach the box. A missing
            // line counts as empty text, so it never matches.
            for (int i = 0; i < 60; i++)
            {
                if ((s.Line("MessageBox/Text") ?? "").Contains(text)) return true;
                s.Do("wait 0.1");
            }
            return false;
        }

        /// <summary>
        /// The tests read the newest entry, which the finished exercise appended. The grade test
        /// checks that exactly one entry was added.
        /// </summary>
        static ProgressData.QuizSaveAbleState LastEntry() =>
            UIDataController.GetInstance().currentProgressData.ExerciseScoreData.Last();

        [Theory]
        [InlineData(0, 0, 0f)]   // presentation, time ended with nothing done
        [InlineData(0, 1, 0.6f)] // one of three fixed: the quarter-of-the-errors threshold
        [InlineData(1, 3, 0.2f)] // promotion: bottom row cleared at the time out (+500), next round times out empty (-500)
        [InlineData(2, 0, 0f)]   // signage, nothing done
        [InlineData(2, 2, 0.6f)] // first stage labelled: on the last stage with 400
        public void Grade_IsTheHighestThresholdReached(int topic, int rightActions, float grade)
        {
            // The topic decides the exercise type, so the base type is asked for and cast only
            // where the signage product is needed.
            var (s, ex, _) = Enter<BaseExercise>(topic);
            // The entry count is taken before playing, so exactly one new entry can be expected
            // when the exercise ends.
            int entries = UIDataController.GetInstance().currentProgressData.ExerciseScoreData.Count;
            for (int i = 0; i < rightActions; i++)
            {
                if (topic == 0)
                    s.Do("click Items/" + UnityEngine.Object.FindObjectsOfType<PresentationItem>().First(it => !it.CurrentState.correct).name);
                else if (topic == 1)
                    Place(s, i % 3);
                else
                    s.Do($"click {LabelPath(((SignageExercise)ex).ActiveProduct)}/Correct");
            }
            // Each Escape ends the current round's time. Promotion can start another round, so up
            // to three Escapes are sent, each followed by 2 s for the round change. The loop stops
            // as soon as the exercise stops running.
            for (int i = 0; i < 3 && ex.Running; i++) s.Do("key Escape", "wait 2"); // each round's time out
            Assert.False(ex.Running);
            Assert.Equal(entries + 1, UIDataController.GetInstance().currentProgressData.ExerciseScoreData.Count);
            Assert.Equal(grade, LastEntry().ScoreNormal, 3);
            Assert.Equal(ex.CurrentScore, LastEntry().coinsCollected);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void Promotion_FullGrid_ClearsFullRowsAndStartsNextRoundWithItsSeconds()
        {
            // Columns 0, 1, 2, 0, 1 fill the bottom row and two cells of the second row. Dropping
            // the sixth product into column 2 then completes both rows at once.
            var (s, ex, _) = Enter<PromotionExercise>(1);
            foreach (var column in new[] { 0, 1, 2, 0, 1 }) Place(s, column);
            Ready(s);
            float before = ex.TimeLeft;
            int score = ex.CurrentScore;
            s.Do("click Column2");
            string log = s.Do("wait 1");
            Assert.Contains("Cleared 2 rows", log);
            Assert.True(ex.Running && !ex.Paused);
            // Clearing adds 30 s. The clock keeps running during the 1 s wait, so up to 1.5 s
            // below before + 30 is allowed.
            Assert.InRange(ex.TimeLeft, before + 30 - 1.5f, before + 30);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PromotionProduct>(), p => p.Placed);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PromotionProduct>());
            Assert.InRange(ex.CurrentScore, score + 2 * 500, score + 2 * 500 + 100); // two rows (and the last placement)
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void Promotion_FullColumn_DiscardsTheProduct()
        {
            var (s, ex, _) = Enter<PromotionExercise>(1);
            // Two placements fill column 0, so the third drop is refused. The 200 score asserted
            // below is two placements worth 100 each.
            Place(s, 0);
            Place(s, 0);
            Ready(s);
            var dropped = Current();
            Assert.Contains("This Colum is full", s.Do("click Column0"));
            s.Do("wait 1");
            // A destroyed Unity object compares equal to null through Unity's overloaded ==, which
            // is why == is used here and not Assert.Null.
            Assert.True(dropped == null);
            Assert.NotNull(Current());
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PromotionProduct>().Count(p => p.Placed));
            Assert.Equal(200, ex.CurrentScore);
            Assert.Equal(0, s.Errors);
        }

        [Theory]
        [InlineData(true, "Wrong product")]
        [InlineData(false, "Was that the front?")]
        public void Promotion_WrongProductOrTurn_FallsAndIsRemovedWithPenalty(bool wrongProduct, string message)
        {
            var (s, ex, _) = Enter<PromotionExercise>(1);
            // Discards while the product is the kind not wanted: with wrongProduct true it throws
            // away correct products, with false it throws away wrong ones, for at most 200 tries.
            for (int i = 0; i < 200 && (Current().ProductID == ProductID.Correct) == wrongProduct; i++) s.Do("click DiscardButton");
            // For the turn case the product is right, so one rotation away from the correct state
            // makes only its facing wrong.
            if (!wrongProduct && Current().RotationState == ProductRotationState.Correct) s.Do("click RotateButton");
            var dropped = Current();
            s.Do("click Column0");
            Assert.True(Says(s, message));
            Assert.True(dropped == null);
            // Nothing was placed, so the score is just the single drop's penalty of 50.
            Assert.Equal(-50, ex.CurrentScore);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PromotionProduct>(), p => p.Placed);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void Signage_LastLabelOfStage_MovesPlayerOn_NextStagesFirstPickIsTheDiscount()
        {
            var (s, ex, _) = Enter<SignageExercise>(2);
            // Two correct labels finish the first stage, which gives the 400 asserted below, as in
            // the grade test's signage case.
            for (int i = 0; i < 2; i++) s.Do($"click {LabelPath(ex.ActiveProduct)}/Correct");
            Assert.Equal("Stage2", ex.ActiveProduct.transform.parent.name);
            Assert.Equal("SignageAisle2", Player.Instance.CurrentPosition.name);
            var aisle = Player.Instance.CurrentPosition.transform.position;
            // Right after the stage change the player is still more than 1 unit from the new
            // aisle, so the move is animated and not a jump.
            Assert.True(Vector3.Distance(Player.Instance.transform.position, aisle) > 1);
            s.Do("wait 3");
            var at = Player.Instance.transform.position;
            // The distance is measured on the ground plane with y set to 0, so a height difference
            // between player and aisle point does not fail the check.
            Assert.InRange(Vector3.Distance(new Vector3(at.x, 0, at.z), new Vector3(aisle.x, 0, aisle.z)), 0, 0.05f);
            Assert.True(ex.ActiveProduct.IsDiscountProduct);
            Assert.Single(StageProducts(), p => p.IsDiscountProduct);
            Assert.Equal(400, ex.CurrentScore);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void Signage_Repeat_OnlyThisRunsFirstPicksAreDiscounts()
        {
            var (s, ex, _) = Enter<SignageExercise>(2);
            var firstRun = ex.ActiveProduct;
            // Ends the run, clicks Repeat and waits 5 s, up to 20 times, until the seeded pick
            // gives a different first product from the first run's.
            for (int i = 0; i < 20 && ex.ActiveProduct == firstRun; i++)
                s.Do("key Escape", "wait 1", "click EndScreen/Repeat", "wait 5");
            Assert.True(ex.Running);
            Assert.NotSame(firstRun, ex.ActiveProduct);
            // Exactly one stage product is a discount, and it is the new active one, so the
            // previous run's first pick no longer counts as a discount.
            Assert.Equal(new[] { ex.ActiveProduct }, StageProducts().Where(p => p.IsDiscountProduct));
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void Signage_WrongProduct_FeedbackPenaltyAndTheStickerFalls()
        {
            var (s, ex, _) = Enter<SignageExercise>(2);
            var due = ex.ActiveProduct;
            // Labelling any product other than the active one costs 100. The active product stays
            // due, and its tag object is hidden.
            s.Do($"click {LabelPath(StageProducts().First(p => p != due))}/Correct");
            Assert.Equal(-100, ex.CurrentScore);
            Assert.Same(due, ex.ActiveProduct);
            Assert.False(due.TagObject.activeSelf);
            Assert.True(Says(s, "That is not the product on the display."));
            var sticker = Session.Find<StickerGun>();
            float y = sticker.transform.position.y;
            s.Do("wait 1");
            // Within 1 s the sticker gun drops by more than 1 unit. Within the following 3 s it is
            // destroyed, which Unity's null comparison detects.
            Assert.True(sticker.transform.position.y < y - 1);
            s.Do("wait 3");
            Assert.True(sticker == null);
            Assert.Equal(0, s.Errors);
        }

        /// <summary>
        /// Substrings of the right answers. An answer label counts as right when it contains any of
        /// them.
        /// </summary>
        static readonly string[] RightAnswers = { "I will walk you to them", "Let me check the price tag" };

        /// <summary>Helps a waiting customer with the right or a wrong answer; false when none waits.</summary>
        static bool Help(Session s, bool right)
        {
            // The help button shows only while a customer waits. Without it, Help does nothing and
            // returns false.
            if (s.Line("StartPanel/HelpButton") == null) return false;
            s.Do("click StartPanel/HelpButton");
            // Checks answers 0 to 2 in order and takes the first one whose rightness equals the
            // request. First throws when none of the three fits.
            int k = Enumerable.Range(0, 3).First(i => RightAnswers.Any(a => s.Line($"Answer{i}/Label").Contains(a)) == right);
            s.Do($"click QuestionPanel/Answer{k}");
            return true;
        }

        [Fact]
        public void UnmaskTime_ExtraSecondsAboveTen_LiftTheTimeWarning()
        {
            var (s, ex, _) = Enter<SignageExercise>(2);
            // Waits in 0.5 s steps until at most 9 s are left, for at most 400 rounds. Customers
            // who appear are helped correctly, which only adds time and never takes it away.
            for (int i = 0; i < 400 && ex.TimeLeft > 9; i++)
                if (!Help(s, true)) s.Do("wait 0.5"); // helped customers only add time
            var effects = Player.Instance.GetComponentsInChildren<AudioSource>().Single(a => a.name == "EffectsAudio");
            Assert.True(effects.isPlaying);
            Assert.Equal("TimeWarning", effects.clip.name);
            s.Do($"click {LabelPath(ex.ActiveProduct)}/Correct");
            // The first label of the stage does not add time. Finishing the stage with the second
            // label lifts the clock into the 30 to 40 s range, which stops the warning and hides
            // the countdown clock.
            Assert.True(effects.isPlaying); // one label adds no time
            s.Do($"click {LabelPath(ex.ActiveProduct)}/Correct");
            Assert.InRange(ex.TimeLeft, 30, 40);
            Assert.False(effects.isPlaying);
            Assert.Null(s.Line("CountDown/Clock"));
            Assert.Equal(0, s.Errors);
        }

        [Theory]
        [InlineData(2, 2)]  // as the scene asks
        [InlineData(10, 4)] // more than 90 s can hold: (85 - 5) / 16 - 0.5 slots
        public void Interruptions_PlannedWithinTheTimeLimit(int requested, int planned)
        {
            // Sets the private field numberOfInterruptions through reflection on the scene's
            // exercise before the mode click, so the planning logged on that click uses the
            // requested count.
            var (s, _, log) = Enter<PresentationExercise>(0, () =>
                typeof(BaseExercise).GetField("numberOfInterruptions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(Session.Find<PresentationExercise>(), requested));
            // Exactly one output line must announce the plan. Its bracketed list holds the planned
            // seconds.
            var line = log.Split('\n').Single(l => l.StartsWith("Interrupts planned for: ["));
            // Takes the text after "[", trims the closing bracket and any carriage return, and
            // parses the comma-separated numbers. For example "[12,40]" gives {12, 40}.
            var times = line.Substring(line.IndexOf('[') + 1).TrimEnd(']', '\r').Split(',').Select(int.Parse).ToArray();
            Assert.Equal(planned, times.Length);
            Assert.All(times, t => Assert.InRange(t, 5, 84));
            // Skip(1).Zip(times) pairs each time with the one before it, so the times must rise
            // with gaps of at least 16 s.
            Assert.All(times.Skip(1).Zip(times), p => Assert.True(p.First - p.Second >= 16));
            // The "not enough time left" notice appears exactly when fewer interruptions were
            // planned than requested.
            Assert.Equal(planned < requested, log.Contains("not enough time left"));
            Assert.Equal(0, s.Errors);
        }
    }
}
