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
    /// <summary>
    /// Boxes of the visible non-text renderers that are not part of a card. Gather rebuilds the
    /// list each call, and Covered tests against it.
    /// </summary>
    private static readonly List<Bounds> s_Covers = new List<Bounds>();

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
        // Falls back to the first camera when none is tagged main. With no camera at all, world
        // objects and cards are skipped and only IMGUI items are listed.
        if (camera == null && Camera.allCameras.Length > 0)
        {
            camera = Camera.allCameras[0];
        }
        s_Covers.Clear();
        foreach (GameObject go in EngineLoop.AllGameObjects())
        {
            Renderer renderer = go.GetComponent<Renderer>();
            // Text meshes and card parts never count as covers, so a caption or a card cannot hide
            // what lies behind it.
            if (go.activeInHierarchy && renderer != null && renderer.enabled && go.GetComponent<TextMesh>() == null && go.GetComponentInParent<PlayingCard>() == null)
            {
                s_Covers.Add(renderer.bounds);
            }
        }
        List<(PlayingCard card, Renderer picture, string text)> cards = new List<(PlayingCard, Renderer, string)>();
        foreach (GameObject go in EngineLoop.AllGameObjects())
        {
            PlayingCard card = go.GetComponent<PlayingCard>();
            if (go.activeInHierarchy && camera != null && card != null)
            {
                Renderer picture;
                string text = CardFace(card, out picture);
                if (text != null)
                {
                    cards.Add((card, picture, text));
                }
            }
            else if (go.activeInHierarchy && camera != null)
            {
                AddObject(items, go, camera);
            }
        }
        foreach (var shown in cards)
        {
            // A card shows at a point of it no nearer card covers (a hand shows each card's edge); a card stacked
            // under another one (the pile) does not show.
            Bounds b = shown.picture.bounds;
            // The middle of the card is tried first, then points further out. The 25 tries pair x
            // step i % 5 with y step i / 5. For example, i = 7 tests x at 0.7 and y at 0.3 of the
            // card's size.
            float[] steps = { 0.5f, 0.3f, 0.7f, 0.1f, 0.9f };
            Vector3? point = null;
            // A smaller z counts as nearer. A card counts as stacked when a nearer card's centre
            // lies within 0.05 of its own, measured as |dx| + |dy|.
            bool stacked = cards.Exists(other => other.card != shown.card && other.picture.bounds.center.z < b.center.z
                && Mathf.Abs(other.picture.bounds.center.x - b.center.x) + Mathf.Abs(other.picture.bounds.center.y - b.center.y) < 0.05f);
            // The search stops at the first free point. It is skipped when the card is stacked or
            // its whole box is covered.
            for (int i = 0; i < steps.Length * steps.Length && point == null && !stacked && !Covered(b); i++)
            {
                Vector3 p = new Vector3(b.min.x + b.size.x * steps[i % steps.Length], b.min.y + b.size.y * steps[i / steps.Length], b.center.z);
                // The overlap test uses x and y only; z just decides which card is nearer.
                if (!cards.Exists(other => other.card != shown.card && other.picture.bounds.center.z < p.z && Inside(other.picture.bounds, p)))
                {
                    point = camera.WorldToScreenPoint(p);
                }
            }
            if (point != null)
            {
                Add(items, shown.text, IsClickable(shown.card.gameObject), point.Value);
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
            // IMGUI rects count y down from the top, so y is flipped to input coordinates. A z of
            // 1 lets the point pass the behind-camera check in Add.
            Add(items, text, field || drawn.Kind == "Button", new Vector3(centre.x, Screen.height - centre.y, 1));
        }
        // Items are sorted top to bottom (larger y first), then left to right. Rows only group
        // when their y values are exactly equal.
        items.Sort((a, b) => a.Point.y != b.Point.y ? b.Point.y.CompareTo(a.Point.y) : a.Point.x.CompareTo(b.Point.x));
        return items;
    }

    private static void AddObject(List<ScreenItem> items, GameObject go, Camera camera)
    {
        Renderer renderer = go.GetComponent<Renderer>();
        // Card backs, outlines and other card parts are skipped here because cards are listed
        // separately.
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
                // The GUIText rect is used as it comes, without the flip the IMGUI rects get.
                Add(items, guiText.text, IsClickable(go) || HasMouseHandler(go), new Vector3(centre.x, centre.y, 1));
            }
        }
        else if (renderer != null && renderer.enabled)
        {
            if (IsClickable(go))
            {
                // A clickable object with a visible caption below it is left to that caption, so
                // it is not listed twice.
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

    // What a card shows (its face, the suit of a suit card or of the suit-only card over a Joker, or its back) and the picture showing it.
    private static string CardFace(PlayingCard card, out Renderer picture)
    {
        picture = card.GetComponent<Renderer>();
        if (card.m_faceUp && card.m_overrideSuit != PlayingCard.Suit.NoSuit)
        {
            return card.m_overrideSuit.ToString().Replace("_Center", " (chosen)");
        }
        if (card.m_faceUp && picture.enabled)
        {
            // Suit-only cards are the enum values from Hearts_Center up to, but not including,
            // NoSuit. This depends on the enum's order.
            return card.m_suit >= PlayingCard.Suit.Hearts_Center && card.m_suit < PlayingCard.Suit.NoSuit ? card.m_suit.ToString().Replace("_Center", string.Empty)
                : card.m_rank == PlayingCard.Rank.Joker ? "Joker" : card.m_rank + " of " + card.m_suit;
        }
        // A face-down card shows as its first enabled back. If no back is enabled, the card is not
        // shown.
        foreach (PlayingCardBack back in card.GetComponentsInChildren<PlayingCardBack>())
        {
            picture = back.GetComponent<Renderer>();
            if (picture.enabled)
            {
                return "card back";
            }
        }
        return null;
    }

    private static bool Inside(Bounds b, Vector3 p)
    {
        return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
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
        // Walks up to the root, so a collider or Clickable3DObject on any parent makes the object
        // clickable.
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
        if (!Covered(renderer.bounds))
        {
            // An item's point is the centre of its renderer's box.
            Add(items, text, clickable, camera.WorldToScreenPoint(renderer.bounds.center));
        }
    }

    // Whether a nearer flat picture (a panel, a dialog, a summary) hides the whole box.
    private static bool Covered(Bounds b)
    {
        // A cover hides the box only when it lies nearer and contains the whole box in both x and
        // y.
        return s_Covers.Exists(c => c.center.z < b.center.z && c.min.x <= b.min.x && c.max.x >= b.max.x && c.min.y <= b.min.y && c.max.y >= b.max.y);
    }

    private static void Add(List<ScreenItem> items, string text, bool clickable, Vector3 point)
    {
        // Drops empty text, points behind the camera (z <= 0) and points off the screen.
        if (string.IsNullOrEmpty(text) || point.z <= 0 || point.x < 0 || point.x > Screen.width || point.y < 0 || point.y > Screen.height)
        {
            return;
        }
        // Multi-line text is flattened with " / ", and the stored point always has z 0.
        items.Add(new ScreenItem { Text = text.Trim().Replace("\r", "").Replace("\n", " / "), Clickable = clickable, Point = new Vector3(point.x, point.y, 0) });
    }

    // The item showing text: exact (case-insensitive), else the only one it starts, else the only one containing it.
    // Clickable items win ties; of items showing the same text the first (top) one, or the lowest when lowest is set.
    // Reports why nothing was found when report is given.
    public static ScreenItem Find(string text, Action<string> report, bool lowest = false)
    {
        // OrderByDescending is stable, so clickable items come first and each group keeps its
        // top-to-bottom order.
        List<ScreenItem> items = Gather().OrderByDescending(item => item.Clickable).ToList();
        string wanted = text.Trim().ToLowerInvariant();
        // The stages are exact match, prefix, then contains. Empty or blank text skips them all
        // and reports that nothing is on the screen.
        for (int stage = 0; stage < 3 && wanted.Length > 0; stage++)
        {
            List<string> names = new List<string>();
            ScreenItem found = null;
            foreach (ScreenItem item in items)
            {
                string shown = item.Text.ToLowerInvariant();
                if (stage == 0 ? shown == wanted : stage == 1 ? shown.StartsWith(wanted) : shown.Contains(wanted))
                {
                    // A later match replaces the kept one only when lowest is set and both have
                    // the same clickability. Because clickables come first, a non-clickable never
                    // displaces a clickable.
                    found = found == null || (lowest && item.Clickable == found.Clickable) ? item : found;
                    if (!names.Contains(item.Text))
                    {
                        names.Add(item.Text);
                    }
                }
            }
            // Names holds distinct texts, case kept. Two items showing the same text still count
            // as one answer. "Play" and "play", however, are two names and make the search
            // ambiguous.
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
