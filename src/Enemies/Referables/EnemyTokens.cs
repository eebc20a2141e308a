using System;
using RoR2;

namespace EnemiesExpanded.Enemies.Referables
{
    /// <summary>
    /// Registers the enemy's display and lore text under keys with the developer prefix, the
    /// prefix that the body and the director read them by.
    /// </summary>
    public static class EnemyTokens
    {
        public static void Init()
        {
            AddTokens();
        }

        public static void AddTokens()
        {
            // Has to be uppercase for some reason
            string prefix = EnemiesExpandedPlugin.DEVELOPER_PREFIX;

            // Environment.NewLine is "\r\n" on Windows and "\n" elsewhere, so the breaks follow
            // the platform; a triple break leaves two blank lines before a section header.
            string loreText = "//-- RECOVERED COMMS AUDIO, COMMANDO J117 --//" + Environment.NewLine + Environment.NewLine + Environment.NewLine + "''What is this place, Spark?''" + Environment.NewLine + Environment.NewLine + "''This is... some research installation... I surmise it to be jetsam from the Contact Light, based on the surrounding debris field. Perhaps the data terminals still hold some information about it.''" + Environment.NewLine + Environment.NewLine + "''Plug in and scrape whatever you can find on this place. We've gotta be back to the ship by nightfall and report whatever we find.''" + Environment.NewLine + Environment.NewLine + "''I've found the data terminal storage bank. Allow me to access it an- BZZZZZT''" + Environment.NewLine + Environment.NewLine + "''Spark? You okay? What'd you find?''" + Environment.NewLine + Environment.NewLine + "''Oh. Hello. Yes, let's continue. We have much more important business here.''" + Environment.NewLine + Environment.NewLine + "''What business? We're just meant to scout the area and report discoveries. The Captain'll definitely want to hear about this place.''" + Environment.NewLine + Environment.NewLine + "''I will deactivate the security lock, wait here.''" + Environment.NewLine + Environment.NewLine + "''Spark, wait! -" + Environment.NewLine + Environment.NewLine + Environment.NewLine + "WHAT THE HELL ARE THOSE THINGS?''" + Environment.NewLine + Environment.NewLine + "''This specimen has been designated, 'Thqwarp'. You can see how the body has been transformed by the genetic restructuring of the Thqwib's anatomy. The small creatures carry spores that cause their fluid sacs to harden. This allows the creature to survive, and even thrive in higher atmospheric pressures. It is insidious and elegant. As long as any spores remain, the Thqwarp may persist.''" + Environment.NewLine + Environment.NewLine + "/-- INTERMITTENT AUDIO PICKUP, SOUND ANALYSIS: GUNFIRE, SCREAMS -- " + Environment.NewLine + Environment.NewLine + "''Puzzling. You brought such ineffective weapons to combat the Thqwarps, despite the containment protocols.''" + Environment.NewLine + Environment.NewLine + "''SCREW THE CONTAINMENT! WE GOTTA GET OUT OF HERE, MOVE!''" + Environment.NewLine + Environment.NewLine + "''Why, naturally, the Thqwarps are simply too dangerous to release, and mass sterilization protocols may again need to be enacted. Of course, samples were kept here after the last catastrophic outbreak... for study. It seems... that decision may have been an error.''" + Environment.NewLine + Environment.NewLine + "//-- INTERMITTENT AUDIO PICKUP, SOUND ANALYSIS: WET SLAPPING, EXPLOSIONS, SCREAMS --" + Environment.NewLine + Environment.NewLine + "''Ah, a pity.''" + Environment.NewLine + Environment.NewLine + Environment.NewLine + "//-- END OF RECOVERED AUDIO --//";
            // Keys are prefix plus suffix, so this one is WELRERENTICK_LORE; changing prefix renames
            // every key below, and anything looking them up by the old name stops finding them.
            Modules.Language.Add(prefix + "TICK_LORE", loreText);
            // WELRERENTICK_UNLOCKABLE must stay equal to the string EnemyUnlockables passes when
            // creating the logbook unlock.
            Modules.Language.Add(prefix + "TICK_UNLOCKABLE", "Monster Log: Thqwarp");
            Modules.Language.Add(prefix + "TICK_FAMILY", "Straight Thqwarping it.");
            Modules.Language.Add(prefix + "TICK_NAME", "Thqwarp");
            Modules.Language.Add(prefix + "TICK_SUBTITLE", "The Chosen One");
        }
    }
}
