// The short example of DorsaVel: it plays the game that uses the library. It sets the game's
// operator, builds the root, creates widgets, clicks one through the event system, plays a named
// tween, lays out a rich text with an image and an event, and prints what came back.
using System;
using System.Collections.Generic;
using DorsaVel;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    /// <summary>The input module's part: a press and a click at a screen point, on the topmost
    /// graphic there.</summary>
    public static void Click(Vector2 position)
    {
        PointerEventData data = new PointerEventData(EventSystem.current) { position = position };
        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, hits);
        if (hits.Count > 0)
        {
            ExecuteEvents.Execute(hits[0].gameObject, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(hits[0].gameObject, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(hits[0].gameObject, data, ExecuteEvents.pointerClickHandler);
        }
    }

    public static void Main()
    {
        Screen.SetResolution(1440, 720, true);
        DorsaVelManager.Operator = new GameOperator();
        UnityEngine.Object.Instantiate(DorsaVelManager.Operator.LoadGuiMoudle("DorsaVelRoot"));
        DorsaVelCanvas root = DorsaVelManager.GuiRoot.RootCanvas;
        Console.WriteLine("root: " + DorsaVelManager.GuiRoot.Size);

        DorsaVelImage star = DorsaVelManager.CreateImage(root, "Star");
        star.SpriteNameAutoScale = "star";
        Console.WriteLine("image: sprite " + star.Sprite.name + ", size " + star.SizeDelta);

        DorsaVelText label = DorsaVelManager.CreateText(root, "Label");
        label.LocalPosition = new Vector2(0, -80);
        label.Text = "Click the star";
        star.AddOnClick((widget, arg, data) => label.Text = "Clicked the " + arg, "star");
        EnginePlayer.Run(1);
        Click(star.ScreenPos);

        star.Tweener("PopIn", null);
        EnginePlayer.Run(60);
        Console.WriteLine("tween: position " + star.LocalPosition + ", scale " + star.LocalScale);

        DorsaVelImageText rich = UnityEngine.Object.Instantiate(DorsaVelManager.Operator.LoadGuiMoudle("DorsaVelImageText")).GetComponent<DorsaVelImageText>();
        rich.SetParent(root.CachedTran);
        rich.Width = 240;
        rich.Init(18, "Tap <event=shop>the <sp>coin</sp> shop</event> to buy");
        foreach (DorsaVelGraphic piece in rich.Get("shop"))
        {
            DorsaVelText text = piece as DorsaVelText;
            Console.WriteLine("event piece: " + (text != null ? "text \"" + text.Text + "\"" : "image " + ((DorsaVelImage)piece).SpriteName) + " at " + piece.LocalPosition + ", size " + piece.SizeDelta);
        }
        EnginePlayer.Run(1);
    }
}
