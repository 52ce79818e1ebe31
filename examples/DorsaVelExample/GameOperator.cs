// The game's operator of the example: it hands DorsaVel the game's data from Resources (the
// modules from GuiModule/, the icon config, the tweens, the font and the materials).
using System;
using DorsaVel;
using LitJson;
using UnityEngine;

public class GameOperator : IJGuiOperator
{
    public Font Font { get { return Resources.Load<Font>("Font/Default"); } }
    public Material GrayMaterial { get { return Resources.Load<Material>("Material/Gray"); } }
    public Material HoleMaterial { get { return Resources.Load<Material>("Material/Hole"); } }
    public Material HoleRectMaterial { get { return Resources.Load<Material>("Material/HoleRect"); } }
    public Material DefaultTextureMaterial { get { return Resources.Load<Material>("Material/DefaultTexture"); } }

    public GameObject LoadGuiMoudle(string name)
    {
        return Resources.Load<GameObject>("GuiModule/" + name);
    }

    public JsonData LoadIconConfig()
    {
        return JsonMapper.ToObject(Resources.Load<TextAsset>("Config/IconConfig").text);
    }

    public string LoadTweener(string tweenName)
    {
        return Resources.Load<TextAsset>("Tween/" + tweenName).text;
    }

    public void LoadAsset(string assetName, string assetPath, Type type, Action<string, object> call)
    {
        call(assetName, Resources.Load(assetPath, type));
    }
}
