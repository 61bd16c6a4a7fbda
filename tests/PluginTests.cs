using System;
using System.Collections.Generic;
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
        private const string CommandLine = "Artifact of Command  <color=#8FAEC2>[■ ■ ■ | ■ ■ ■ | ▲ ▲ ▲]</color>";

        private readonly MissingArtifactsPlugin plugin = new MissingArtifactsPlugin();
        private readonly UserProfile profile = new UserProfile();

        public PluginTests()
        {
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
        public void FirstStageListsTheMissingArtifacts()
        {
            AddArtifact("Command", "Artifact of Command");
            StartStage("golemplains", 0);

            Frame(2.4f);
            Assert.Equal(new[] { "MISSING ARTIFACTS (1)", CommandLine }, Frame(0.2f).Skip(1));
        }
    }
}
