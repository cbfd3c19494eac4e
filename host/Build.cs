// Console host standing in for the engine's scenes and player: the small builders the scenes are made of.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static helpers that create game objects and attach the components the scene builders wire
/// together. Each one returns what it made, so the caller can store it in another component's
/// field.
/// </summary>
public static class Build
{
    public static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// The object is parented before its position is set, and SetParent keeps local values, so x, y
    /// and z are always local to the parent. With no parent they are world coordinates.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = V(x, y, z);
        return go;
    }

    /// <summary>
    /// Creates the object with a RectTransform and leaves its position unset.
    /// </summary>
    public static GameObject Ui(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A root UI object. Host.Shown looks for its Canvas component: anything not under a Canvas is
    /// never listed or clicked.
    /// </summary>
    public static GameObject Canvas(string name)
    {
        var go = Ui(name, null);
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasGroup>();
        return go;
    }

    /// <summary>
    /// Every box made here is a trigger, including the player's and the zombies' bodies.
    /// </summary>
    public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = true;
        return box;
    }

    // A child object holding a trigger box of the given behaviour.
    public static T Trigger<T>(string name, Transform parent, Vector3 pos, Vector3 center, Vector3 size) where T : Component
    {
        // The object sits at pos in the parent's space, and center is measured from that object.
        // For example, pos (0,0,5) with center (0,1,0) puts the box round (0,1,5) of the parent.
        var go = Obj(name, parent, pos.x, pos.y, pos.z);
        Box(go, center, size);
        return go.AddComponent<T>();
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        var t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent) => Ui(name, parent).AddComponent<Image>();

    /// <summary>
    /// Names run from prefix plus 0 to prefix plus count minus 1, for example Slot0 to Slot9 when
    /// count is 10. A count of 0 gives an empty array.
    /// </summary>
    public static Image[] Images(string prefix, Transform parent, int count)
    {
        var images = new Image[count];
        for (int i = 0; i < count; i++) images[i] = Image(prefix + i, parent);
        return images;
    }

    public static Button Button(string name, Transform parent, Action onClick)
    {
        var b = Ui(name, parent).AddComponent<Button>();
        // The Action is wrapped in a lambda, so the button's listener calls whatever delegate was
        // passed.
        b.onClick.AddListener(() => onClick());
        return b;
    }

    /// <summary>
    /// The clip is mono at 44100 samples a second, and its length is truncated to whole samples:
    /// 0.3 seconds gives 13230 samples and 120 seconds gives 5292000.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    public static AudioClip[] Clips(string prefix, int count, float seconds = 1f)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Clip(prefix + i, seconds);
        return clips;
    }

    public static AudioSource Source(GameObject go, string clip, float seconds = 1f, bool loop = false)
    {
        // Each call makes its own new clip named after the clip argument, so no two sources share
        // a clip object.
        var s = go.AddComponent<AudioSource>();
        s.clip = Clip(clip, seconds);
        s.loop = loop;
        return s;
    }

    /// <summary>
    /// The child object and its clip both take the given name.
    /// </summary>
    public static AudioSource Sfx(string name, Transform parent, float seconds = 1f) => Source(Obj(name, parent), name, seconds);

    public static AudioSource[] Sfxs(string prefix, Transform parent, int count, float seconds = 1f)
    {
        var sources = new AudioSource[count];
        for (int i = 0; i < count; i++) sources[i] = Sfx(prefix + i, parent, seconds);
        return sources;
    }

    public static ParticleSystem Particles(string name, Transform parent, float x = 0f, float y = 0f, float z = 0f) =>
        Obj(name, parent, x, y, z).AddComponent<ParticleSystem>();

    public static T Mesh<T>(string name, Transform parent) where T : Renderer
    {
        // Each renderer gets a fresh Material of its own.
        var r = Obj(name, parent).AddComponent<T>();
        r.sharedMaterial = new Material();
        return r;
    }

    public static AnimationEvent Ev(float time, string function) => new AnimationEvent { time = time, functionName = function };

    /// <summary>
    /// The gradient is fully opaque at both ends, and its colour blends from the first colour at 0
    /// to the second at 1.
    /// </summary>
    public static Gradient Gradient(Color from, Color to)
    {
        var g = new Gradient();
        g.SetKeys(new[] { new GradientColorKey(from, 0f), new GradientColorKey(to, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        return g;
    }
}
