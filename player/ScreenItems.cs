// The screen as text: captions, IMGUI, cards and clickable objects that are showing, each with its screen point.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class ScreenItem
{
    public string Text;
    public bool Clickable;
    public Vector3 Point;   // Input coordinates: pixels from the bottom-left corner
}

public static class ScreenItems
{
    // The scene name, then what shows, top to bottom; clickable items start with [*].
    public static string Show()
    {
        StringBuilder text = new StringBuilder(EngineLoop.LoadedScene);
        foreach (ScreenItem item in Gather())
        {
            text.Append('\n').Append(item.Clickable ? "[*] " : "    ").Append(item.Text);
        }
        return text.ToString();
    }

    public static List<ScreenItem> Gather()
    {
        List<ScreenItem> items = new List<ScreenItem>();
        Camera camera = Camera.main;
        if (camera == null && Camera.allCameras.Length > 0)
        {
            camera = Camera.allCameras[0];
        }
        foreach (GameObject go in EngineLoop.AllGameObjects())
        {
            if (go.activeInHierarchy && camera != null)
            {
                AddObject(items, go, camera);
            }
        }
        foreach (GUIDrawn drawn in GUI.Drawn)
        {
            bool field = drawn.Kind == "TextField";
            string text = field ? "[" + drawn.Text + "]" : drawn.Text;
            if (drawn.Kind == "Button" && string.IsNullOrEmpty(text))
            {
                text = "(button)";
            }
            Vector2 centre = drawn.ScreenRect.center;
            Add(items, text, field || drawn.Kind == "Button", new Vector3(centre.x, Screen.height - centre.y, 1));
        }
        items.Sort((a, b) => a.Point.y != b.Point.y ? b.Point.y.CompareTo(a.Point.y) : a.Point.x.CompareTo(b.Point.x));
        return items;
    }

    private static void AddObject(List<ScreenItem> items, GameObject go, Camera camera)
    {
        Renderer renderer = go.GetComponent<Renderer>();
        PlayingCard card = go.GetComponent<PlayingCard>();
        if (card != null)
        {
            AddCard(items, card, camera);
            return;
        }
        if (go.GetComponentInParent<PlayingCard>() != null)
        {
            return;     // card backs and outlines show as their card
        }

        TextMesh textMesh = go.GetComponent<TextMesh>();
        GUIText guiText = go.GetComponent<GUIText>();
        if (textMesh != null)
        {
            if (renderer != null && renderer.enabled)
            {
                AddWorld(items, textMesh.text, IsClickable(go), renderer, camera);
            }
        }
        else if (guiText != null)
        {
            if (guiText.enabled)
            {
                Vector2 centre = guiText.GetScreenRect().center;
                Add(items, guiText.text, IsClickable(go) || HasMouseHandler(go), new Vector3(centre.x, centre.y, 1));
            }
        }
        else if (renderer != null && renderer.enabled)
        {
            if (IsClickable(go))
            {
                if (!HasCaption(go))
                {
                    Texture art = renderer.sharedMaterial == null ? null : renderer.sharedMaterial.mainTexture;
                    AddWorld(items, art == null || string.IsNullOrEmpty(art.name) ? go.name : go.name + " (" + art.name + ")", true, renderer, camera);
                }
            }
            else
            {
                // A picture shows when the scene named its art.
                Texture art = renderer.sharedMaterial == null ? null : renderer.sharedMaterial.mainTexture;
                if (art != null && !string.IsNullOrEmpty(art.name))
                {
                    AddWorld(items, "(" + art.name + ")", false, renderer, camera);
                }
            }
        }
    }

    private static void AddCard(List<ScreenItem> items, PlayingCard card, Camera camera)
    {
        Renderer face = card.GetComponent<Renderer>();
        bool clickable = IsClickable(card.gameObject);
        if (card.m_faceUp && face != null && face.enabled)
        {
            AddWorld(items, card.m_rank == PlayingCard.Rank.Joker ? "Joker" : card.m_rank + " of " + card.m_suit, clickable, face, camera);
            return;
        }
        foreach (PlayingCardBack back in card.GetComponentsInChildren<PlayingCardBack>())
        {
            Renderer renderer = back.GetComponent<Renderer>();
            if (renderer != null && renderer.enabled)
            {
                AddWorld(items, "card back", clickable, renderer, camera);
                return;
            }
        }
    }

    private static bool HasCaption(GameObject go)
    {
        foreach (TextMesh textMesh in go.GetComponentsInChildren<TextMesh>())
        {
            Renderer renderer = textMesh.GetComponent<Renderer>();
            if (renderer != null && renderer.enabled && !string.IsNullOrEmpty(textMesh.text))
            {
                return true;
            }
        }
        return false;
    }

    // Clicks reach it: a Collider (the engine's mouse events) or a Clickable3DObject on it or above it.
    private static bool IsClickable(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            Collider collider = t.GetComponent<Collider>();
            Clickable3DObject clickable = t.GetComponent<Clickable3DObject>();
            if ((collider != null && collider.enabled) || (clickable != null && clickable.enabled))
            {
                return true;
            }
        }
        return false;
    }

    // A GUI element gets the engine's mouse messages (through the camera's GUILayer) when a script takes them.
    private static bool HasMouseHandler(GameObject go)
    {
        foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
        {
            foreach (string message in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
            {
                if (script.GetType().GetMember(message, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static void AddWorld(List<ScreenItem> items, string text, bool clickable, Renderer renderer, Camera camera)
    {
        Add(items, text, clickable, camera.WorldToScreenPoint(renderer.bounds.center));
    }

    private static void Add(List<ScreenItem> items, string text, bool clickable, Vector3 point)
    {
        if (string.IsNullOrEmpty(text) || point.z <= 0 || point.x < 0 || point.x > Screen.width || point.y < 0 || point.y > Screen.height)
        {
            return;
        }
        items.Add(new ScreenItem { Text = text.Trim().Replace("\r", "").Replace("\n", " / "), Clickable = clickable, Point = new Vector3(point.x, point.y, 0) });
    }

    // The item showing text: exact (case-insensitive), else the only one it starts, else the only one containing it.
    // Clickable items win ties. Reports why nothing was found when report is given.
    public static ScreenItem Find(string text, Action<string> report)
    {
        List<ScreenItem> items = Gather().OrderByDescending(item => item.Clickable).ToList();
        string wanted = text.Trim().ToLowerInvariant();
        for (int stage = 0; stage < 3 && wanted.Length > 0; stage++)
        {
            List<string> names = new List<string>();
            ScreenItem found = null;
            foreach (ScreenItem item in items)
            {
                string shown = item.Text.ToLowerInvariant();
                if (stage == 0 ? shown == wanted : stage == 1 ? shown.StartsWith(wanted) : shown.Contains(wanted))
                {
                    found = found ?? item;
                    if (!names.Contains(item.Text))
                    {
                        names.Add(item.Text);
                    }
                }
            }
            if (names.Count == 1)
            {
                return found;
            }
            if (names.Count > 1)
            {
                report?.Invoke("'" + text + "' could be: " + string.Join(", ", names.ToArray()));
                return null;
            }
        }
        report?.Invoke("No '" + text + "' on the screen");
        return null;
    }
}
