// Stand-in for NGUI, the interface kit the scripts draw with: labels, sprites and their atlas, scroll
// bars, sliders, inputs, the chat text list and the joystick. It keeps the values; it draws nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int height = 32;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISpriteData
{
    public string name;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    /// <summary>The sprite's data, or null when the atlas lacks it.</summary>
    public UISpriteData GetSprite(string name) => spriteList.Find(s => s.name == name);
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public UIAtlas atlas;
}

public class UIScrollBar : MonoBehaviour { public float value; }
public class UISlider : MonoBehaviour { public float value; }
public class UIJoystick : MonoBehaviour { public float radius = 50f; }

public class UIInput : MonoBehaviour
{
    public string value = "";
    public bool isSelected;
}

public class UITextList : MonoBehaviour
{
    public List<string> lines = new List<string>();
    public void Add(string text) => lines.Add(text);
    public void Clear() => lines.Clear();
}

public static class NGUIText
{
    /// <summary>Removes NGUI's colour and style tags, such as [ff0000], [-], [b] and [/b].</summary>
    public static string StripSymbols(string text) =>
        text == null ? null : Regex.Replace(text, @"\[(?:[0-9a-fA-F]{6}(?:[0-9a-fA-F]{2})?|-|/?[bius]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]", "");
}
