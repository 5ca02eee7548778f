using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds each scene the game loads as its saved scene would hold it: the root behaviours with
/// their serialized fields filled, in the engine's fashion, with fresh objects named after the
/// field and placed under their owner. Art is a blank placeholder.
/// </summary>
public static class Scenes
{
    const int MaxDepth = 6;
    const int ArrayLength = 3;

    static readonly Dictionary<string, Type[]> Roots = new Dictionary<string, Type[]>
    {
        { "PreLobby", new[] { typeof(PreLobbyLogic) } },
        { "LobbyLoader", new[] { typeof(LobbyLoaderLogic) } },
        { "LobbyFull", new[] { typeof(LobbyFullLogic) } },
        { "Lobby1", new[] { typeof(LobbyLogic) } },
        { "Slot", new[] { typeof(UILogic), typeof(SlotLoader) } },
        { "CardTest", new[] { typeof(CardTest) } },
        { "TestHelpPanel", new[] { typeof(TestHelpPanel) } },
    };

    // Fields the game's code fills itself.
    static readonly string[] CodeSet = { "SaleDialogInstance" };

    // Prefabs not named "...Prefab": fields the code only copies with Instantiate.
    static readonly string[] Prefabs = { "VFX", "flashVFX", "SaleDialog" };

    // Boxes ticked in the saved scenes' inspector.
    static readonly string[] Ticked = { "HideOnClick" };

    // Assets: referenced by scene objects, never part of the scene.
    static readonly Type[] Assets = { typeof(tk2dSpriteCollectionData), typeof(tk2dFontData) };

    // Objects the code shows when needed (besides dialogs), hidden in the saved scene.
    static readonly string[] Hidden = { "ModalBG", "BlackoutBG", "BigWin", "GiftInbox", "ModNotif", "BonusGame",
        "BonusReadyArrow", "BoardWinDisplay", "LargeNotifDisplay", "PrizeResultDisplay", "SaleSticker", "RateAppFlow" };

    // Components whose code takes the button on their own object.
    static readonly Type[] OnButton = { typeof(PurchaseButton), typeof(LobbyFullCard), typeof(Assets.CafeFramework.MoreGamesButton) };

    // Objects that carry a behaviour besides the field's type.
    static readonly Dictionary<string, Type> Extra = new Dictionary<string, Type>
    {
        { "UILogic.MoreGamesButton", typeof(Assets.CafeFramework.MoreGamesButton) },
        { "UILogic.TransitionDialog", typeof(TempleGatesFreespinTransition) },
        { "UILogic.FreeSpinSummaryDialog", typeof(tk2dTextMesh) },
    };

    // Behaviours the saved scenes hold besides the roots, by object: the root (""), a child of it, or an object
    // at the top of the scene ("/Name"); with their inspector values ("Field=value": a number, a ticked box, or
    // the path of an object from the root's fields, e.g. "LobbyCardPrefab.CardSprite").
    static readonly Dictionary<string, (string Object, Type Behaviour, string Values)[]> Placed = new Dictionary<string, (string, Type, string)[]>
    {
        { "PreLobby", new[] { ("/Parse", typeof(DynamicParseInitializeBehaviour), ""), ("/Parse", typeof(PersistObject), "") } },
        { "LobbyLoader", new[] { ("LoadingPanel", typeof(LoadingPanelEntry), "") } },
        { "LobbyFull", new[] { ("", typeof(LobbyVFXScript), ""), ("", typeof(SpawnVFXScript), ""), ("", typeof(PlayAudioScript), ""),
            ("", typeof(TextureLoadManager), "ManagedSprites=LobbyCardPrefab.CardSprite"), ("WebOnly", typeof(HideIfNotWeb), ""),
            ("FromLevel5", typeof(ActiveOnLevelScript), "Level=5"), ("BelowLevel5", typeof(ActiveOnLevelScript), "Level=5 Invert=true") } },
    };

    // Buttons (PARENT/NAME: under the root's object PARENT) whose click, or other touch event, is joined in the
    // editor to a method of the root behaviour.
    static readonly Dictionary<Type, string[]> Buttons = new Dictionary<Type, string[]>
    {
        { typeof(UILogic), new[] { "SpinButton:UISpin", "SpinButton:UISpin_Down:OnDown", "SpinButton:UISpin_Up:OnUp",
            "BetAddButton:UIAddBet", "BetSubtractButton:UISubBet", "MenuButton:UIMenu", "QuestsButton:UIQuests",
            "TransitionDialog/TransitionConfirmButton:UITransitionConfirm" } },
    };

    static Dictionary<string, UnityEngine.Object> assets;

    /// <summary>Starts the game at the given scene (the host's and tests' entry point).</summary>
    public static void StartGame(string scene = "PreLobby")
    {
        EngineHost.SceneBuilder = Build;
        Application.LoadLevel(scene);
        // The frame that loads the scene, then its first frame (Start).
        EngineHost.Step(0f);
        EngineHost.Step(0f);
    }

    public static bool Build(string name)
    {
        Type[] types;
        if (!Roots.TryGetValue(name, out types)) return false;
        Create(name, types);
        return true;
    }

    /// <summary>A scene root holding the behaviours, their fields filled; awoken once complete.</summary>
    public static GameObject Create(string name, params Type[] behaviours)
    {
        assets = new Dictionary<string, UnityEngine.Object>();
        GameObject root = new GameObject(name);
        root.SetActive(false);
        foreach (Type type in behaviours) Make(type, root, new List<object>());
        foreach (Component c in root.GetComponents<Component>())
        {
            string[] joins;
            if (!Buttons.TryGetValue(c.GetType(), out joins)) continue;
            foreach (string[] join in joins.Select(j => j.Split(':')))
            {
                string[] path = join[0].Split('/');
                Transform parent = path.Length > 1 ? root.transform.Cast<Transform>().First(x => x.name == path[0]) : root.transform;
                Transform t = parent.Cast<Transform>().FirstOrDefault(x => x.name == path.Last());
                GameObject go = t != null ? t.gameObject : Child(path.Last(), parent.gameObject, false);
                tk2dUIItem item = (tk2dUIItem)Make(typeof(tk2dUIItem), go, new List<object>());
                typeof(tk2dUIItem).GetEvent(join.Length > 2 ? join[2] : "OnClick").AddEventHandler(item, Delegate.CreateDelegate(typeof(Action), c, join[1]));
            }
        }
        List<GameObject> top = new List<GameObject>();
        (string Object, Type Behaviour, string Values)[] placed;
        if (Placed.TryGetValue(name, out placed))
            foreach (var p in placed) Place(root, p.Object, p.Behaviour, p.Values, top);
        root.SetActive(true);
        foreach (GameObject go in top) go.SetActive(true);
        return root;
    }

    static void Place(GameObject root, string name, Type behaviour, string values, List<GameObject> top)
    {
        // The root, else an object placed before, else a new one (one at the top stays inactive until the root is done).
        GameObject go = name == "" ? root : top.Concat(root.transform.Cast<Transform>().Select(t => t.gameObject)).FirstOrDefault(g => g.name == name.TrimStart('/'));
        if (go == null && name.StartsWith("/"))
        {
            go = new GameObject(name.Substring(1));
            go.SetActive(false);
            top.Add(go);
        }
        else if (go == null) go = Child(name, root, false);
        Component c = go.AddComponent(behaviour);
        foreach (string[] v in values.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Split('=')))
        {
            FieldInfo f = behaviour.GetField(v[0]);
            object value = v[1];
            if (v[1].Contains('.'))
            {
                string[] path = v[1].Split('.');
                value = root.GetComponents<Component>().First(x => x.GetType().GetField(path[0]) != null);
                foreach (string field in path) value = value.GetType().GetField(field).GetValue(value);
            }
            if (f.FieldType.IsArray)
            {
                Array a = Array.CreateInstance(f.FieldType.GetElementType(), 1);
                a.SetValue(value, 0);
                value = a;
            }
            f.SetValue(c, value is string ? Convert.ChangeType(value, f.FieldType) : value);
        }
        Fill(c, go, new List<object>());
    }

    static void Fill(object owner, GameObject go, List<object> path)
    {
        path = new List<object>(path) { owner };
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.FieldType == typeof(bool) && Ticked.Contains(f.Name)) f.SetValue(owner, true);
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(owner) != null || CodeSet.Contains(f.Name)) continue;
            Type t = f.FieldType;
            if (t == typeof(string))
                f.SetValue(owner, "");
            else if (t.IsArray && t.GetArrayRank() == 1 && Serialized(t.GetElementType()))
            {
                Array a = Array.CreateInstance(t.GetElementType(), ArrayLength);
                for (int i = 0; i < a.Length; i++) a.SetValue(Value(t.GetElementType(), f.Name + i, owner, go, path), i);
                f.SetValue(owner, a);
            }
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(owner, Activator.CreateInstance(t));
            else if (Serialized(t))
                f.SetValue(owner, Value(t, f.Name, owner, go, path));
        }
    }

    static bool Serialized(Type t)
    {
        return typeof(UnityEngine.Object).IsAssignableFrom(t)
            || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
    }

    static object Value(Type t, string name, object owner, GameObject go, List<object> path)
    {
        object up = path.LastOrDefault(t.IsInstanceOfType);
        if (up != null) return up;
        if (path.Count > MaxDepth || t.IsAbstract) return null;
        if (!typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            // A group of scene objects; the ones under its Holder show and hide with it.
            object plain = Activator.CreateInstance(t);
            FieldInfo holder = t.GetField("Holder");
            if (holder != null && holder.FieldType == typeof(GameObject))
            {
                go = Child("Holder", go, true);
                holder.SetValue(plain, go);
            }
            Fill(plain, go, path);
            return plain;
        }
        // Sounds: blank clips of a few seconds.
        if (t == typeof(AudioClip)) return new AudioClip(name, 5f);
        if (Assets.Contains(t))
        {
            string key = t.Name + name;
            if (!assets.ContainsKey(key)) assets[key] = Make(t, Detached(name), path);
            return assets[key];
        }
        if (t != typeof(GameObject) && t != typeof(Transform) && !typeof(Component).IsAssignableFrom(t))
            return t.GetConstructor(Type.EmptyTypes) == null ? null : Activator.CreateInstance(t);

        bool prefab = name.EndsWith("Prefab") || Prefabs.Contains(name);
        GameObject obj = prefab ? Detached(name) : Child(name, go, !(owner is TestHelpPanel) && (Hidden.Contains(name)
            || name.EndsWith("Dialog") || t.Name.EndsWith("Dialog")));
        Type extra;
        if (Extra.TryGetValue(owner.GetType().Name + "." + name, out extra)) Make(extra, obj, path);
        if (t == typeof(GameObject))
        {
            // Effects: particles that remove themselves when done.
            if (prefab) Make(typeof(FXExpirationBehaviour), obj, path);
            if (prefab) Child("Particles", obj, false).AddComponent<ParticleSystem>();
            return obj;
        }
        return t == typeof(Transform) ? obj.transform : Make(t, obj, path);
    }

    static Component Make(Type t, GameObject obj, List<object> path)
    {
        if (t == typeof(tk2dUIItem) || OnButton.Contains(t))
        {
            // A button: its art on itself and its label as its first child.
            if (obj.GetComponent<tk2dUIItem>() == null) obj.AddComponent<tk2dUIItem>();
            if (obj.GetComponent<tk2dSprite>() == null) Fill(obj.AddComponent<tk2dSprite>(), obj, path);
            if (obj.transform.childCount == 0) Child("Label", obj, false).AddComponent<tk2dTextMesh>();
        }
        Component c = obj.GetComponent(t) ?? obj.AddComponent(t);
        Fill(c, obj, path);
        return c;
    }

    static GameObject Child(string name, GameObject parent, bool hidden)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.SetActive(!hidden);
        return go;
    }

    static GameObject Detached(string name)
    {
        GameObject go = new GameObject(name);
        EngineHost.MarkPrefab(go);
        return go;
    }
}
