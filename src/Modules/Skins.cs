/*
 * Builds a SkinDef from a name, icon, renderer infos and root object, and returns it without
 * registering it or adding it to any model.
 */
using RoR2;
using UnityEngine;

namespace EnemiesExpanded.Modules
{
    internal static class Skins
    {
        internal static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] rendererInfos, GameObject root)
        {
            SkinDef skinDef = ScriptableObject.CreateInstance<SkinDef>();
            skinDef.name = skinName;
            skinDef.icon = skinIcon;
            skinDef.rendererInfos = rendererInfos;
            skinDef.rootObject = root;
            return skinDef;
        }
    }
}
