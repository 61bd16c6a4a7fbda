// Plays the host's part outside the game, through the stand-ins in stubs/: loads the plugin as
// BepInEx does, runs its frames as Unity does and plays the game's events, read one a line from
// standard input; each wait prints what the last frame drew.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;
using UnityEngine.SceneManagement;

Type pluginType = Assembly.Load("MissingArtifactsTracker").GetTypes().First(t => t.IsDefined(typeof(BepInPlugin)));
MonoBehaviour plugin = (MonoBehaviour)Activator.CreateInstance(pluginType);
plugin.SendMessage("Awake");

UserProfile profile = new UserProfile();
LocalUserManager.firstLocalUser = new LocalUser { userProfile = profile };

string line;
while ((line = Console.ReadLine()) != null)
{
    // The last word takes the rest of the line, so an English name may hold spaces.
    string[] words = line.Split(' ', 4);
    switch (words[0])
    {
        case "artifact":
            ArtifactCatalog.artifactDefs.Add(new ArtifactDef { cachedName = words[1], nameToken = words[2], unlockableDef = new UnlockableDef() });
            if (words.Length > 3)
            {
                Language.texts[words[2]] = words[3];
            }
            break;
        case "scene":
            SceneCatalog.scenes[words[1]] = new SceneDef { nameToken = words[2] };
            Language.texts[words[2]] = words[3];
            break;
        case "unlock":
            profile.GrantUnlockable(ArtifactCatalog.artifactDefs.First(a => a.cachedName == words[1]).unlockableDef);
            break;
        case "stage":
            Run.instance ??= new Run();
            Run.instance.stageClearCount = int.Parse(words[2]);
            SceneManager.SetActiveScene(new Scene { name = words[1] });
            Stage.StartStage();
            break;
        case "endrun":
            Run.instance = null;
            break;
        case "press":
            plugin.RunFrame(0.1f, Enum.Parse<KeyCode>(words[1]));
            break;
        case "wait":
            for (int i = (int)Math.Round(float.Parse(words[1]) * 10); i > 0; i--)
            {
                plugin.RunFrame(0.1f);
            }
            Console.WriteLine($"-- {line}: {(GUI.drawn.Count == 0 ? "nothing drawn" : "drew")}");
            GUI.drawn.ForEach(drawn => Console.WriteLine("   " + drawn));
            break;
    }
}

plugin.SendMessage("OnDestroy");
