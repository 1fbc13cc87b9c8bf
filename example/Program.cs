// The example plays Unity's part, which lives in the Unity editor and is not written as a scene here:
// it builds the scene objects and the note prefab that the scripts look up, adds UI_Control with its
// fields, calls Start as Unity does, and prints what would be on screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public static class Scene
{
    /// <summary>
    /// Each name is both a child object of the note prefab and a public NoteControl field, since
    /// NotePrefab and Print fetch the field with GetField(part); the order here is the order Print
    /// lists a note's parts in.
    /// </summary>
    public static readonly string[] NoteParts = { "rest", "noteHead", "stemUp", "stemDown", "tailUp", "tailDown", "highLightUp", "highLightDown",
        "sharp", "flat", "natural", "pointNormal", "pointUp", "pointDown" };

    // The canvas "staffCanvas" with its top-left anchored "scrollContent", and the objects the scripts copy.
    public static UI_Control Build(string musicXmlPath, bool practiceMode)
    {
        GameObject canvasObject = new GameObject("staffCanvas");
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        // GetComponent<RectTransform> works on a bare new GameObject because every GameObject here
        // gets a RectTransform when made.
        RectTransform content = new GameObject("scrollContent").GetComponent<RectTransform>();
        content.SetParent(canvasObject.transform);
        // Anchors and pivot at (0, 1) put the origin at the content's top-left corner, so objects
        // lower on the page have more negative y.
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0, 1);
        content.sizeDelta = new Vector2(2248, 0);
        // These three stay at the scene root, outside staffCanvas, so Print never lists them,
        // while GameObject.Find still reaches them.
        new GameObject("TextPrefab").AddComponent<Text>();
        new GameObject("ImagePrefab").AddComponent<Image>();
        new GameObject("GrandstaffImage").AddComponent<Image>().rectTransform.sizeDelta = new Vector2(40, 370);

        UI_Control control = new GameObject("UI").AddComponent<UI_Control>();
        control.musicXmlPath = musicXmlPath;
        control.canvas = canvas;
        // Only index 3 holds a prefab, an Image-mode note; indices 0 to 2 are null.
        control.notePrefabs = new List<GameObject> { null, null, null, NotePrefab<Image>() };
        control.practiceMode = practiceMode;
        return control;
    }

    // The note prefab: NoteControl with one child per part, the note head shown; T is Image (image mode) or SpriteRenderer.
    public static GameObject NotePrefab<T>() where T : Component, new()
    {
        GameObject prefab = new GameObject("Note");
        prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 30);
        NoteControl noteControl = prefab.AddComponent<NoteControl>();
        noteControl.SetImageMode(typeof(T) == typeof(Image));
        foreach (string part in NoteParts)
        {
            GameObject child = new GameObject(part);
            child.AddComponent<T>();
            child.transform.SetParent(prefab.transform);
            // Only the note head starts active; every other part stays hidden until the scripts
            // show it.
            child.SetActive(part == "noteHead");
            // GetField gives null for a name NoteControl lacks, and SetValue then throws.
            typeof(NoteControl).GetField(part).SetValue(noteControl, child);
        }
        return prefab;
    }

    public static void Start(MonoBehaviour script)
    {
        // GetMethod searches only non-public instance methods, so the script's Start must be
        // private or protected; it gets no arguments.
        script.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, null);
    }

    public static void Print(TextWriter output)
    {
        RectTransform content = GameObject.Find("scrollContent").GetComponent<RectTransform>();
        output.WriteLine("content size " + content.sizeDelta);
        Print(output, GameObject.Find("staffCanvas").transform);
    }

    static void Print(TextWriter output, Transform parent)
    {
        // Each active child is printed by its first match among line, note, text and image; only a
        // child with none of them is descended into, which is how the scroll content's children
        // get printed. An inactive child is skipped with all beneath it.
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject g = parent.GetChild(i).gameObject;
            if (!g.activeSelf)
                continue;
            string at = g.name + " at " + g.transform.localPosition;
            VectorLineObject line = g.GetComponent<VectorLineObject>();
            // A note lists only its active parts, each with the sprite of its Image, else of its
            // SpriteRenderer, and "none" when both give null.
            NoteControl note = g.GetComponent<NoteControl>();
            // Points are kept relative to the line's own object, so each is shifted by its
            // localPosition: (0, 0) on an object at (100, -150) prints as (100, -150). Widths set
            // by SetWidths replace lineWidth.
            if (line != null)
                output.WriteLine("line " + at + " points " + string.Join(" ", line.vectorLine.points2.Select(p => (Vector2)(g.transform.localPosition + (Vector3)p)))
                    + " width " + (line.vectorLine.widths == null ? line.vectorLine.lineWidth.ToString() : string.Join(",", line.vectorLine.widths)));
            else if (note != null)
                output.WriteLine("note " + at + " parts " + string.Join(" ", NoteParts.Select(p => (GameObject)typeof(NoteControl).GetField(p).GetValue(note))
                    .Where(p => p.activeSelf).Select(p => p.name + ":" + SpriteName(p.GetComponent<Image>()?.sprite ?? p.GetComponent<SpriteRenderer>()?.sprite))));
            else if (g.GetComponent<Text>() != null)
                output.WriteLine("text " + at + " \"" + g.GetComponent<Text>().text + "\"");
            else if (g.GetComponent<Image>() != null)
                output.WriteLine("image " + at + " sprite " + SpriteName(g.GetComponent<Image>().sprite) + " size " + g.GetComponent<RectTransform>().sizeDelta);
            else
                Print(output, g.transform);
        }
    }

    static string SpriteName(Sprite sprite)
    {
        return sprite == null ? "none" : sprite.name;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // args[0] must hold the MusicXML path; "--single-line" anywhere in the arguments turns on
        // practice mode.
        UI_Control control = Scene.Build(args[0], args.Contains("--single-line"));
        Scene.Start(control);
        Scene.Print(Console.Out);
    }
}
