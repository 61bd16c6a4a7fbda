// Stand-in for the game Risk of Rain 2, which runs nowhere else: the members the plugin calls. It
// holds no game data; whoever plays the game's part registers the artifacts, scenes, English texts
// and the signed-in user, and starts runs and stages.
using System;
using System.Collections.Generic;

namespace RoR2
{
    public class Stage
    {
        public static event Action<Stage> onStageStartGlobal;

        // The game starting a stage.
        public static void StartStage()
        {
            onStageStartGlobal?.Invoke(new Stage());
        }
    }

    public class Run
    {
        // Null when no run is on.
        public static Run instance;

        public int stageClearCount;
    }

    public static class Language
    {
        public static readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        // A token without a text comes back as itself.
        public static string GetString(string token)
        {
            return texts.TryGetValue(token, out string text) ? text : token;
        }
    }

    public class SceneDef
    {
        public string nameToken;
    }

    public static class SceneCatalog
    {
        public static readonly Dictionary<string, SceneDef> scenes = new Dictionary<string, SceneDef>();

        public static SceneDef GetSceneDefFromSceneName(string name)
        {
            return scenes.TryGetValue(name, out SceneDef sceneDef) ? sceneDef : null;
        }
    }

    public enum ArtifactIndex
    {
    }

    public class UnlockableDef
    {
    }

    public class ArtifactDef
    {
        public string cachedName;
        public string nameToken;
        public UnlockableDef unlockableDef;
    }

    public static class ArtifactCatalog
    {
        public static readonly List<ArtifactDef> artifactDefs = new List<ArtifactDef>();

        public static int artifactCount => artifactDefs.Count;

        public static ArtifactDef GetArtifactDef(ArtifactIndex artifactIndex)
        {
            int i = (int)artifactIndex;
            return i >= 0 && i < artifactDefs.Count ? artifactDefs[i] : null;
        }
    }

    public static class LocalUserManager
    {
        // Null when no one is signed in.
        public static LocalUser firstLocalUser;

        public static LocalUser GetFirstLocalUser()
        {
            return firstLocalUser;
        }
    }

    public class LocalUser
    {
        public UserProfile userProfile;
    }

    public class UserProfile
    {
        private readonly HashSet<UnlockableDef> unlockables = new HashSet<UnlockableDef>();

        public void GrantUnlockable(UnlockableDef unlockableDef)
        {
            unlockables.Add(unlockableDef);
        }

        public bool HasUnlockable(UnlockableDef unlockableDef)
        {
            return unlockables.Contains(unlockableDef);
        }
    }
}
