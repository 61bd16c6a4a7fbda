using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace MissingArtifactsTracker.Tests
{
    // The stand-ins' state is static, so all tests stay in this one class, which xunit runs one
    // test at a time; each starts from a clean game with one signed-in user.
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// The line expected for Command, which has an English name; both the first-stage and the
        /// Sky Meadow tests use it.
        /// </summary>
        private const string CommandLine = "Artifact of Command  <color=#8FAEC2>[■ ■ ■ | ■ ■ ■ | ▲ ▲ ▲]</color>";

        /// <summary>
        /// xunit builds a new instance for each test, so every test gets a new plugin and profile,
        /// and the constructor and Dispose run around each one.
        /// </summary>
        private readonly MissingArtifactsPlugin plugin = new MissingArtifactsPlugin();
        private readonly UserProfile profile = new UserProfile();

        public PluginTests()
        {
            // The catalogs, texts and run must be reset before Awake, so the plugin never sees a
            // previous test's artifacts or a live run.
            ArtifactCatalog.artifactDefs.Clear();
            SceneCatalog.scenes.Clear();
            Language.texts.Clear();
            Run.instance = null;
            LocalUserManager.firstLocalUser = new LocalUser { userProfile = profile };
            plugin.SendMessage("Awake");
        }

        public void Dispose()
        {
            plugin.SendMessage("OnDestroy");
        }

        /// <summary>
        /// The token is "ARTIFACT_" plus the cached name. With no English name no text is
        /// registered, so Language.GetString returns the token itself.
        /// </summary>
        private static ArtifactDef AddArtifact(string cachedName, string englishName = null)
        {
            ArtifactDef artifactDef = new ArtifactDef { cachedName = cachedName, nameToken = "ARTIFACT_" + cachedName, unlockableDef = new UnlockableDef() };
            if (englishName != null)
            {
                Language.texts[artifactDef.nameToken] = englishName;
            }
            ArtifactCatalog.artifactDefs.Add(artifactDef);
            return artifactDef;
        }

        /// <summary>
        /// The existing Run is kept, as the game keeps one run across stages; only stageClearCount
        /// and the active scene change before the stage-start event fires.
        /// </summary>
        private static void StartStage(string sceneName, int stagesCleared)
        {
            if (Run.instance == null)
            {
                Run.instance = new Run();
            }
            Run.instance.stageClearCount = stagesCleared;
            SceneManager.SetActiveScene(new Scene { name = sceneName });
            Stage.StartStage();
        }

        // Runs one frame and returns what it drew.
        private List<string> Frame(float seconds, KeyCode? key = null)
        {
            plugin.RunFrame(seconds, key);
            return GUI.drawn.ToList();
        }

        [Fact]
        public void LoadLogsOneLineWithTheDeclaredVersion()
        {
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            MissingArtifactsPlugin loaded = new MissingArtifactsPlugin();
            loaded.SendMessage("Awake");
            loaded.SendMessage("OnDestroy");
            Console.SetOut(console);

            Assert.Single(log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
            Assert.EndsWith($"UI Overlay v{MissingArtifactsPlugin.PluginVersion} Initialized.{Environment.NewLine}", log.ToString());
        }

        [Fact]
        public void FirstStageListsTheMissingArtifactsAfterTwoAndAHalfSecondsThenFades()
        {
            AddArtifact("Command", "Artifact of Command");
            profile.GrantUnlockable(AddArtifact("Glass", "Artifact of Glass").unlockableDef);
            AddArtifact("Kinship", "Artifact of Kinship");
            AddArtifact("Sacrifice");
            // Delusion has no unlockable, so the count of 3 covers Command, Kinship and Sacrifice;
            // Glass is already granted.
            AddArtifact("Delusion", "Artifact of Delusion").unlockableDef = null;
            StartStage("golemplains", 0);

            // 2.4 s is under the two and a half seconds in the test's name, so nothing is drawn.
            // The next 0.2 s brings the total to 2.6 s.
            Assert.Empty(Frame(2.4f));
            List<string> drawn = Frame(0.2f);
            Assert.Contains("alpha=1.00", drawn[0]);
            // Sacrifice has no English text, and its line is expected to start with the cached
            // name.
            Assert.Equal(new[] { "MISSING ARTIFACTS (3)", CommandLine, "Artifact of Kinship", "Sacrifice  <color=#8FAEC2>[▲ ▲ ▲ | ▲ ▲ ▲ | ▲ ◆ ▲]</color>" }, drawn.Skip(1));
            // After 9 more seconds the box is still drawn but below full alpha; 1.1 s later
            // nothing is drawn.
            Assert.DoesNotContain("alpha=1.00", Frame(9f)[0]);
            Assert.Empty(Frame(1.1f));
        }

        [Fact]
        public void LaterStagesShowThePanelOnlyOnSkyMeadowOrHelminthHatchery()
        {
            AddArtifact("Command", "Artifact of Command");
            SceneCatalog.scenes["helminthroost"] = new SceneDef { nameToken = "MAP_HELMINTHROOST" };
            Language.texts["MAP_HELMINTHROOST"] = "Helminth Hatchery";

            StartStage("skymeadow", 2);
            Assert.Equal(new[] { "SKY MEADOW: Compound Portal Available Below", "MISSING ARTIFACTS (1)", CommandLine }, Frame(2.6f).Skip(1));
            // Ten seconds are run so the Sky Meadow panel is gone before the next stage starts.
            Frame(10f);
            StartStage("foggyswamp", 3);
            Assert.Empty(Frame(2.6f));
            StartStage("helminthroost", 4);
            Assert.Equal("HELMINTH HATCHERY: Check Hidden Switches", Frame(2.6f)[1]);
        }

        [Fact]
        public void F9ShowsTheCurrentListWithoutTheStageNotice()
        {
            AddArtifact("Command", "Artifact of Command");
            ArtifactDef kinship = AddArtifact("Kinship", "Artifact of Kinship");
            StartStage("skymeadow", 2);
            Frame(2.6f);
            // The unlock comes after the panel was shown, so F9 must rebuild the list: Kinship
            // drops out and the count falls to 1.
            profile.GrantUnlockable(kinship.unlockableDef);

            Assert.Equal(new[] { "MISSING ARTIFACTS (1)", CommandLine }, Frame(0.1f, KeyCode.F9).Skip(1));
        }

        [Fact]
        public void PanelSplitsAboveEightIntoTwoColumnsAndSaysWhenAllAreUnlocked()
        {
            List<ArtifactDef> artifactDefs = Enumerable.Range(1, 9).Select(i => AddArtifact("A" + i)).ToList();

            // Nine artifacts give two columns of five and four; at eight the list stays in one
            // column.
            Assert.Equal(new[] { "MISSING ARTIFACTS (9)", "[column]", "A1", "A2", "A3", "A4", "A5", "[column]", "A6", "A7", "A8", "A9" }, Frame(0.1f, KeyCode.F9).Skip(1));
            profile.GrantUnlockable(artifactDefs[0].unlockableDef);
            List<string> drawn = Frame(0.1f, KeyCode.F9);
            Assert.Equal("MISSING ARTIFACTS (8)", drawn[1]);
            Assert.DoesNotContain("[column]", drawn);
            artifactDefs.ForEach(artifactDef => profile.GrantUnlockable(artifactDef.unlockableDef));
            Assert.Equal(new[] { "ARTIFACTS COMPLETE (All Unlocked)" }, Frame(0.1f, KeyCode.F9).Skip(1));
        }

        [Fact]
        public void NothingShowsWhenTheRunEndsDuringTheWaitOrAfterOnDestroy()
        {
            AddArtifact("Command", "Artifact of Command");
            StartStage("golemplains", 0);
            Frame(1f);
            // Ending the run inside the wait means the panel never appears, even though the wait
            // elapses.
            Run.instance = null;
            Assert.Empty(Frame(2f));

            plugin.SendMessage("OnDestroy");
            // After OnDestroy, a new stage start draws nothing, even after 3 s.
            StartStage("golemplains", 0);
            Assert.Empty(Frame(3f));
        }
    }
}
