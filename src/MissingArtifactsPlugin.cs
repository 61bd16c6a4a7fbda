/*
 * Shows a timed on-screen panel in a BepInEx plugin for Risk of Rain 2, listing the artifacts that
 * the first local user's profile has not unlocked, with a symbol pattern from a fixed table
 * wherever a name matches. Two triggers fill the panel: a check that runs a few seconds after a
 * qualifying stage starts, and the F9 key. Both rebuild the cached list, set or clear the stage
 * notice, and reset a shared countdown. Update decrements that countdown each frame, and OnGUI
 * draws the panel only while it stays positive, fading it over the final seconds.
 */
using System.Collections.Generic;
using BepInEx;
using RoR2;
using UnityEngine;

namespace MissingArtifactsTracker
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class MissingArtifactsPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.yourname.missingartifacts";
        public const string PluginName = "MissingArtifactsTracker";
        public const string PluginVersion = "1.5.0";

        /// <summary>
        /// Seconds of remaining visibility; both triggers set it to DisplayDuration, Update counts
        /// it down, and OnGUI hides the panel at zero or below.
        /// </summary>
        private float displayTimer = 0f;
        private const float DisplayDuration = 10.0f;
        /// <summary>
        /// Last part of the countdown during which alpha falls linearly, so with a 10 second
        /// display the panel is fully opaque for 8 seconds and then fades for 2.
        /// </summary>
        private const float FadeDuration = 2.0f;

        // Global UI Styles and Textures
        private Texture2D panelTex;
        /// <summary>
        /// Created together on first draw in EnsureStyles, copying from GUI.skin.
        /// </summary>
        private GUIStyle panelStyle;
        private GUIStyle titleStyle;
        private GUIStyle itemStyle;
        private GUIStyle noticeStyle;

        /// <summary>
        /// Rebuilt from scratch by QueryMissingArtifacts; it is also empty when no local profile
        /// exists, and OnGUI then shows the complete message.
        /// </summary>
        private List<string> cachedMissing = new List<string>();
        /// <summary>
        /// Empty means no notice row is drawn and no height is reserved for it.
        /// </summary>
        private string stageNotice = string.Empty;

        /// <summary>
        /// Keys are artifact names with the "Artifact of " prefix stripped and are compared
        /// case-insensitively; names without an entry get no pattern appended.
        /// </summary>
        private static readonly Dictionary<string, string> ArtifactCodes = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "Chaos", "● ▲ ● | ● ▲ ● | ● ▲ ●" },
            { "Command", "■ ■ ■ | ■ ■ ■ | ▲ ▲ ▲" },
            { "Death", "● ● ● | ■ ■ ■ | ● ● ●" },
            { "Dissonance", "● ◆ ■ | ◆ ■ ◆ | ■ ◆ ●" },
            { "Enigma", "◆ ■ ■ | ● ■ ▲ | ◆ ■ ■" },
            { "Evolution", "◆ ◆ ◆ | ◆ ◆ ◆ | ◆ ◆ ◆" },
            { "Frailty", "● ● ● | ● ▲ ● | ● ● ●" },
            { "Glass", "◆ ◆ ◆ | ◆ ◆ ◆ | ◆ ◆ ◆" },
            { "Honor", "■ ■ ■ | ■ ◆ ■ | ■ ■ ■" },
            { "Kin", "● ▲ ▲ | ◆ ▲ ▲ | ■ ▲ ▲" },
            { "Metamorphosis", "◆ ■ ● | ◆ ■ ● | ◆ ■ ●" },
            { "Sacrifice", "▲ ▲ ▲ | ▲ ▲ ▲ | ▲ ◆ ▲" },
            { "Soul", "● ■ ■ | ● ◆ ■ | ● ■ ■" },
            { "Spite", "▲ ● ▲ | ● ● ● | ▲ ● ▲" },
            { "Swarms", "● ● ▲ | ▲ ◆ ▲ | ▲ ● ●" },
            { "Vengeance", "◆ ◆ ◆ | ◆ ■ ◆ | ◆ ◆ ◆" },
            { "Rebirth", "◆ ▲ ■ | ● ◆ ▲ | ■ ● ◆" }
        };

        private void Awake()
        {
            Logger.LogInfo($"[{PluginName}] UI Overlay v{PluginVersion} Initialized.");
            // Static event; OnDestroy removes the handler so it is not invoked on a destroyed
            // component.
            Stage.onStageStartGlobal += OnStageStart;
            InitTextures();
        }

        private void OnDestroy()
        {
            Stage.onStageStartGlobal -= OnStageStart;
        }

        private void InitTextures()
        {
            // One pixel is enough because the box style stretches its background over the whole
            // rect.
            panelTex = new Texture2D(1, 1);
            panelTex.SetPixel(0, 0, new Color(0.06f, 0.08f, 0.11f, 0.90f)); // Sleek dark navy frost slate
            // Apply pushes the SetPixel change to the texture; until then it is not used for
            // drawing.
            panelTex.Apply();
        }

        private void Update()
        {
            if (displayTimer > 0)
            {
                // May dip slightly below zero, which OnGUI treats the same as zero.
                displayTimer -= Time.deltaTime;
            }

            // Manual hotkey fallback on F9
            if (Input.GetKeyDown(KeyCode.F9))
            {
                QueryMissingArtifacts();
                // A manual query shows only the list, dropping any stage notice.
                stageNotice = string.Empty;
                displayTimer = DisplayDuration;
            }
        }

        private void OnStageStart(Stage stage)
        {
            // Runs as a coroutine so the check can wait without holding up the stage-start event.
            StartCoroutine(DelayedStageCheck());
        }

        private System.Collections.IEnumerator DelayedStageCheck()
        {
            // Buffer frames so standard world stats/scene ents finish instantiating
            yield return new WaitForSeconds(2.5f);

            // After the wait the run may have ended, so nothing is queried.
            if (Run.instance == null) yield break;

            // Zero cleared stages means this is the run's opening stage.
            bool isFirstStage = Run.instance.stageClearCount == 0;
            
            // Safe current scene id check
            string currentSceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLowerInvariant();
            // Substring match on the lowercased internal scene name.
            bool isSkyMeadow = currentSceneName.Contains("skymeadow");
            bool isHelminthHatchery = currentSceneName.Contains("lemuriantemple") || currentSceneName.Contains("itgrovetime");

            // Also check the localized stage name
            SceneDef sceneDef = SceneCatalog.GetSceneDefFromSceneName(currentSceneName);
            // The localized name is a second source; either source can set a flag, and neither
            // clears one.
            if (sceneDef != null)
            {
                string nameStr = Language.GetString(sceneDef.nameToken).ToLowerInvariant();
                if (nameStr.Contains("sky meadow")) isSkyMeadow = true;
                if (nameStr.Contains("helminth hatchery")) isHelminthHatchery = true;
            }

            // Other stages leave the previous list, notice and timer untouched.
            if (!isFirstStage && !isSkyMeadow && !isHelminthHatchery)
            {
                yield break;
            }

            // Set specialized map notice alerts
            if (isSkyMeadow)
            {
                // Sky Meadow wins if both flags are set.
                stageNotice = "SKY MEADOW: Compound Portal Available Below";
            }
            else if (isHelminthHatchery)
            {
                stageNotice = "HELMINTH HATCHERY: Check Hidden Switches";
            }
            else
            {
                stageNotice = string.Empty; // First stage standard query
            }

            QueryMissingArtifacts();
            // Resets the countdown even if the panel is already showing, so each qualifying stage
            // restarts the full 10 seconds.
            displayTimer = DisplayDuration;
        }

        private void QueryMissingArtifacts()
        {
            // Cleared before the user check, so a missing profile leaves an empty list.
            cachedMissing.Clear();

            LocalUser localUser = LocalUserManager.GetFirstLocalUser();
            if (localUser == null || localUser.userProfile == null)
            {
                return;
            }

            UserProfile userProfile = localUser.userProfile;

            int artifactCount = ArtifactCatalog.artifactCount;
            for (int i = 0; i < artifactCount; i++)
            {
                ArtifactDef artifactDef = ArtifactCatalog.GetArtifactDef((ArtifactIndex)i);
                // Artifacts without an unlockable cannot be locked, so they are skipped.
                if (artifactDef == null || artifactDef.unlockableDef == null) continue;

                // Checks if the artifact unlockable is missing from profile
                if (!userProfile.HasUnlockable(artifactDef.unlockableDef))
                {
                    string rawName = Language.GetString(artifactDef.nameToken);
                    // A lookup that returns the token itself or nothing means no translation was
                    // found, so the internal cached name is used.
                    if (string.IsNullOrEmpty(rawName) || rawName == artifactDef.nameToken)
                    {
                        rawName = artifactDef.cachedName;
                    }

                    // Resolve core noun name (e.g. "Artifact of Frailty" -> "Frailty") to match seed ciphers
                    string coreName = rawName.Replace("Artifact of ", "")
                                             .Replace("Artifact of the ", "")
                                             .Trim();

                    // Look up the known code pattern for this artifact
                    string matrixStr = "";
                    // For example, "Artifact of Frailty" becomes "Frailty", the lookup finds its
                    // pattern, and the stored line is the full name followed by the tinted
                    // bracketed pattern, which itemStyle renders through rich text.
                    if (ArtifactCodes.TryGetValue(coreName, out string pattern))
                    {
                        matrixStr = $"  <color=#8FAEC2>[{pattern}]</color>"; // Sleek slate-teal tint
                    }

                    cachedMissing.Add($"{rawName}{matrixStr}");
                }
            }
        }

        private void EnsureStyles()
        {
            // One null check covers all four styles because they are always built together.
            if (panelStyle == null)
            {
                panelStyle = new GUIStyle(GUI.skin.box);
                panelStyle.normal.background = panelTex;
                panelStyle.padding = new RectOffset(18, 18, 16, 16);

                titleStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = 15,
                    fontStyle = FontStyle.Bold,
                    richText = true,
                    normal = { textColor = new Color(0.95f, 0.78f, 0.35f, 1f) } // Sleek golden amber
                };

                noticeStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = 13,
                    fontStyle = FontStyle.Bold,
                    richText = true,
                    normal = { textColor = new Color(0.42f, 0.88f, 1f, 1f) } // Sky-blue accent
                };

                itemStyle = new GUIStyle(GUI.skin.label)
                {
                    fontSize = 13,
                    richText = true,
                    normal = { textColor = new Color(0.92f, 0.92f, 0.92f, 1f) } // Crisp white
                };
            }
        }

        private void OnGUI()
        {
            if (displayTimer <= 0) return;

            EnsureStyles();

            // Calculate fade scale/opacity
            float alpha = displayTimer < FadeDuration ? (displayTimer / FadeDuration) : 1.0f;
            Color origColor = GUI.color;
            // GUI.color tints everything drawn afterwards, so the fade applies to both the box and
            // the labels.
            GUI.color = new Color(1f, 1f, 1f, alpha);

            // Calculate dynamic physical size
            bool useTwoColumns = cachedMissing.Count > 8;
            // More than 8 entries switch the panel to the wider two-column layout.
            float panelWidth = useTwoColumns ? 640f : 350f;
            // Example: 11 entries give ceil(5.5) = 6 rows on the left and 5 on the right.
            int rowsPerCol = useTwoColumns ? Mathf.CeilToInt(cachedMissing.Count / 2f) : cachedMissing.Count;
            
            float itemLineHeight = 26f;
            float headerHeight = 32f;
            float noticeHeight = string.IsNullOrEmpty(stageNotice) ? 0f : 28f;
            float footerPadding = 32f;

            // Example: 11 entries with a notice give 32 + 28 + 6 * 26 + 32 = 248. Max keeps room
            // for one row when the list is empty, so the complete message fits.
            float panelHeight = headerHeight + noticeHeight + (Mathf.Max(rowsPerCol, 1) * itemLineHeight) + footerPadding;

            // Positioned: Left side, vertically centered
            float x = 28f;
            // Centred vertically, but never closer than 20 pixels to the top of the screen.
            float y = Mathf.Max(20f, (Screen.height - panelHeight) * 0.5f);

            // The layout area drawn next is inset 16 pixels left and 14 pixels top inside this
            // rect.
            Rect rect = new Rect(x, y, panelWidth, panelHeight);

            // Render Panel
            GUI.Box(rect, GUIContent.none, panelStyle);

            // Draw inside area
            GUILayout.BeginArea(new Rect(rect.x + 16f, rect.y + 14f, panelWidth - 32f, panelHeight - 24f));

            // Print stage specific alerts first
            if (!string.IsNullOrEmpty(stageNotice))
            {
                GUILayout.Label(stageNotice, noticeStyle);
                GUILayout.Space(2f);
            }

            // Also reached when no profile was found, since the list is then empty.
            if (cachedMissing.Count == 0)
            {
                GUILayout.Label("ARTIFACTS COMPLETE (All Unlocked)", titleStyle);
            }
            else
            {
                GUILayout.Label($"MISSING ARTIFACTS ({cachedMissing.Count})", titleStyle);
                GUILayout.Space(6f);

                if (useTwoColumns)
                {
                    GUILayout.BeginHorizontal();
                    
                    // Each column gets (640 - 48) / 2 = 296 pixels.
                    GUILayout.BeginVertical(GUILayout.Width((panelWidth - 48f) / 2f));
                    for (int i = 0; i < rowsPerCol; i++)
                    {
                        // Each row is 2 pixels shorter than the 26 used for the height estimate,
                        // leaving slack so rows stay inside the panel.
                        GUILayout.Label(cachedMissing[i], itemStyle, GUILayout.Height(itemLineHeight - 2f));
                    }
                    GUILayout.EndVertical();

                    GUILayout.BeginVertical(GUILayout.Width((panelWidth - 48f) / 2f));
                    // The second column continues from where the first stopped, so no entry is
                    // drawn twice.
                    for (int i = rowsPerCol; i < cachedMissing.Count; i++)
                    {
                        GUILayout.Label(cachedMissing[i], itemStyle, GUILayout.Height(itemLineHeight - 2f));
                    }
                    GUILayout.EndVertical();

                    GUILayout.EndHorizontal();
                }
                else
                {
                    foreach (string artifactStr in cachedMissing)
                    {
                        GUILayout.Label(artifactStr, itemStyle, GUILayout.Height(itemLineHeight - 2f));
                    }
                }
            }

            GUILayout.EndArea();

            // Restored so GUI drawn later in the frame is not faded.
            GUI.color = origColor;
        }
    }
}
