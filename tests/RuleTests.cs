using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Valrolia.Controllers;
using Valrolia.Controllers.UIData;
using Valrolia.UI.ObjectScenes.Quiz;
using Xunit;

namespace Valrolia.Tests
{
    /// <summary>The rules the UI jobs rest on: text picks, keyed quiz state, bullets, scoring, routing, progress.</summary>
    public class RuleTests
    {
        private static readonly string[] Topics = { "Presentation", "Promotion", "Signage", "Customer Service" };

        /// <summary>Menu -> topic's quiz -> answers the three questions (clicks per question) and submits
        /// the last one; returns what was printed. The next Submit is "end".</summary>
        private static string Quiz(Session s, int topic, string[] q1, string[] q2, string[] q3)
        {
            var cmds = new List<string> { "click Topic(Clone)[" + topic + "]/TopicButton", "click SubmitButton", "click SubmitButton" };
            cmds.AddRange(q1.Select(a => "click " + a));
            cmds.AddRange(new[] { "click SubmitButton", "click SubmitButton", "click SubmitButton" });
            cmds.AddRange(q2.Select(a => "click " + a));
            cmds.AddRange(new[] { "click SubmitButton", "click SubmitButton", "click SubmitButton" });
            cmds.AddRange(q3.Select(a => "click " + a));
            cmds.Add("click SubmitButton");
            return s.Do(cmds.ToArray());
        }

        private static readonly string[] Right = { "TextAnswer(Clone)[0]" }, RightPic = { "PictureAnswer(Clone)[0]" };

        /// <summary>The heading of the visible page: question text, info page title, core title or the menu's first topic.</summary>
        private static string Page(Session s)
        {
            foreach (var line in s.Show().Split('\n'))
            {
                if (Regex.IsMatch(line.Split(' ')[0], @"(QuestionText|TextContainer/Title\(Clone\)(\[0\])?|CoreTitle|Topic\(Clone\)\[0\]/Title)$"))
                    return line.Substring(line.IndexOf('"') + 1, line.LastIndexOf('"') - line.IndexOf('"') - 1);
            }
            return "";
        }

        /// <summary>A PlayerPrefs file holding SaveData JSON under "progressData"; spec per topic in order,
        /// e.g. "CU1": C = completed, U = unlocked, then the score of its one entry.</summary>
        private static string SavedPrefs(string spec)
        {
            var entries = spec.Split(',').Select((t, i) =>
                "{\"topicName\":\"" + Topics[i] + "\",\"unlocked\":" + (t.Contains('U') ? "true" : "false") +
                ",\"completed\":" + (t.Contains('C') ? "true" : "false") +
                ",\"ExerciseScoreData\":[{\"quizState\":[],\"ScoreNormal\":" + t.TrimStart('C', 'U') +
                ",\"coinsCollected\":0,\"coinsHighscore\":0}]}");
            var save = "{\"progressData\":[" + string.Join(",", entries) + "]}";
            var path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
            File.WriteAllText(path, JsonSerializer.Serialize(new Dictionary<string, string> { ["progressData"] = save }));
            return path;
        }

        [Theory]
        [InlineData(new[] { 0.5f, 0f, 0.8f }, 0.6f, 0.5f)]   // highest threshold not above, list unordered
        [InlineData(new[] { 0.5f, 0f, 0.8f }, 0.8f, 0.8f)]   // a threshold equal to the score qualifies
        [InlineData(new[] { 0.5f, 0f, 0.8f }, -0.5f, 0f)]    // the score is clamped to 0 first
        [InlineData(new[] { 0.3f, 0.6f }, 0.1f, -1f)]        // none qualifies: null
        public void PerformanceText_PicksHighestThresholdNotAboveClampedScore(float[] thresholds, float score, float expected)
        {
            var data = new PreformanceTextData
            {
                texts = thresholds.Select(t => new PreformanceTextData.TextData { thresholdValue = t }).ToArray()
            };
            PreformanceTextData.TextData pick = data[score];
            if (expected < 0) Assert.Null(pick);
            else Assert.Equal(expected, pick.thresholdValue);
        }

        [Fact]
        public void QuizState_ReplacesExistingKey_AppendsNewOne_UnknownGivesNull()
        {
            var state = new ProgressData.QuizSaveAbleState();
            state["question:1"] = new[] { true, false };
            state["question:2"] = new[] { true };
            state["question:1"] = new[] { false, false };
            Assert.Equal(new[] { false, false }, state["question:1"]);
            Assert.Equal(new[] { true }, state["question:2"]);
            Assert.Equal(2, state.quizState.Count);
            Assert.Null(state["question:3"]);
            // An exercise's entry (made without a list) answers an unknown key with null too.
            Assert.Null(new ProgressData.QuizSaveAbleState(0.5f, 3, 3)["question:1"]);
        }

        [Fact]
        public void InfoScreen_SplitsBodyTextAndBullets_StripsLeadingSpaces()
        {
            var s = new Session();
            s.Do("wait 1", "click StartButton", "click Topic(Clone)[0]/TopicButton");
            var screen = Session.Find<InfoScreen>();
            Assert.Equal("StartInfoScreen", screen.name);
            int before = screen.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Length;

            screen.parseBulletpoints("Intro\n•  one\n  tail •two");

            var added = screen.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Skip(before)
                .Select(t => t.gameObject.name.Replace("(Clone)", "") + ":" + t.text);
            Assert.Equal(new[] { "Body:Intro\n", "BulletPoint:one", "Body:tail ", "BulletPoint:two" }, added);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void QuizScore_IsShareOfRightAnswerFlags_OverAllQuestions()
        {
            var s = new Session();
            s.Do("wait 1", "click StartButton");
            // Question 1: the right answer and a wrong one selected -> 2 of 3 flags right; 3 + 4 right after.
            Quiz(s, 0, new[] { "TextAnswer(Clone)[0]", "TextAnswer(Clone)[1]" }, RightPic,
                new[] { "TextAnswer(Clone)[0]", "TextAnswer(Clone)[2]" });
            Assert.Equal(0.9f, UIDataController.GetInstance().currentProgressData[0].ScoreNormal, 4);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void QuizRouting_InfoNextEndVR_AndBackUnwindsOneStepToMenu()
        {
            var s = new Session();
            s.Do("wait 1", "click StartButton");
            string log = Quiz(s, 0, Right, RightPic, new[] { "TextAnswer(Clone)[0]", "TextAnswer(Clone)[2]" });
            log += s.Do("click SubmitButton", "click SubmitButton");
            var ids = log.Split('\n').Select(l => l.Trim()).Where(l => Regex.IsMatch(l, "^(infoscreen:|next:|end|VR:)"));
            Assert.Equal(new[] { "infoscreen:0", "next:1", "infoscreen:1", "next:2", "end", "VR:intro:1" }, ids);
            Assert.Equal("Watch out", Page(s));
            Assert.Contains("\"Enter VR\"", s.Line("SubmitButton/Label"));

            var expected = new[]
            {
                "The presentation exercise",                                 // VR page 1
                "Which of these belong to a good presentation?",             // question 3 (it has no info page)
                "A tidy shelf",                                              // info page 2
                "Which shelf is presented well?",                            // question 2
                "Facing",                                                    // info page 1
                "What do you do with a product that faces the wrong way?",   // question 1
                "The core of presentation",                                  // core page
                "About presentation",                                        // intro page
                "Presentation",                                              // the menu
            };
            var seen = expected.Select(_ => { s.Do("click BackButton"); return Page(s); }).ToArray();
            Assert.Equal(expected, seen);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void TaskComplete_ScoreJustAboveZero_GivesTheLowestPositiveText()
        {
            var s = new Session();
            s.Do("wait 1", "send UI UnlockAll", "click StartButton");
            Quiz(s, 3, Right, RightPic, Right);
            // 0.05 rounds to 0 in steps of 0.2, but any score above 0 earns the 0.2 text.
            UIDataController.GetInstance().currentProgressData[0].ScoreNormal = 0.05f;
            s.Do("click SubmitButton");
            Assert.Contains("\"A first step\"", s.Line("CompletionScreen(Clone)/PerformanceText"));
            Assert.Equal(0, s.Errors);
        }

        [Theory]
        [InlineData("CU1,C1,CU0.5,CU0.5", "Almost done")]   // 0.25 per completed AND unlocked topic
        [InlineData("CU1,CU1,CU1,CU1", "Retail expert")]   // every topic completed with a perfect run
        public void ScoreOverview_PerformanceText_FromCompletedTopicsAndPerfectRuns(string progress, string expected)
        {
            var s = new Session(0, SavedPrefs(progress));
            s.Do("wait 1", "click StartButton", "click Topic(Clone)[4]/TopicButton");
            string line = s.Line("ScoreOverview(Clone)/TopPerformanceText");
            Assert.NotNull(line);
            Assert.Contains("\"" + expected + "\"", line);
            Assert.Equal(0, s.Errors);
        }

        [Fact]
        public void SavedProgress_IsLoadedAtStart_UnlocksShowInMenu()
        {
            // Presentation unlocked, Promotion completed but locked, Signage unlocked, no entry for Customer Service.
            var s = new Session(0, SavedPrefs("U0,C0,U0"));
            s.Do("wait 1", "click StartButton");
            Assert.EndsWith("[locked]", s.Line("Topic(Clone)[1]/TopicButton"));
            Assert.EndsWith("[click]", s.Line("Topic(Clone)[2]/TopicButton"));
            Assert.EndsWith("[locked]", s.Line("Topic(Clone)[3]/TopicButton"));
            s.Do("click Topic(Clone)[2]/TopicButton");
            Assert.Equal("About signage", Page(s));
            Assert.Equal(0, s.Errors);
        }
    }
}
