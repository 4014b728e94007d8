/*
 * Wraps a legacy GUI object and, recursively, every child under it into a tree of items that
 * remember their starting scale, position and text color, and provides show/hide, reset, fade and
 * hit-test helpers. Menu screens fill the static touchingItems list with candidate buttons and
 * then call touchingItem once per input to learn which one was hit. touchingItem returns the
 * static escape item when the Escape key is pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIItem
{
    public GUIText guiText;
    public GUITexture guiTexture;
    public Transform transform;
    public GameObject go;

    public List<GUIItem> children = new List<GUIItem>();
    public bool isEnabled;

    public Vector3 origScale;
    public Vector3 origPosition;
    public Color origColor;

    /// <summary>
    /// Set in the constructor to the last child whose name contains "check"; a child whose name
    /// contains both "check" and "hitBox" lands here, not in hitBox.
    /// </summary>
    public GUIItem check = null;
    public GUIItem hitBox = null;

    /// <summary>
    /// Negative means no bounce is running; menu update code sets it to 0 to start one and advances
    /// it as an index into a bounce table.
    /// </summary>
    public float bounceInx = -1;

    public GUIItem()
    {

    }

    public GUIItem(GameObject _go)
    {
        go = _go;
        guiText = _go.guiText;
        guiTexture = _go.guiTexture;
        transform = _go.transform;
        origScale = transform.localScale;
        origPosition = transform.localPosition;
        bounceInx = -1;

        if (guiText != null)
        {
            origColor = guiText.color;
        }

        // Children are wrapped recursively, and each child's constructor disables it before this
        // constructor disables the item itself.
        foreach (Transform child in transform)
        {
            children.Add(new GUIItem(child.gameObject));
            if(child.gameObject.name.Contains("check"))
            {
                check = children[children.Count - 1];
            }
            else if (child.gameObject.name.Contains("hitBox"))
            {
                hitBox = children[children.Count - 1];
            }
        }
        set(false);
    }

    public GUIItem getChild(string childName)
    {
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i].go.name == childName)
            {
                return children[i];
            }            
        }
        return null;
    }

    public void setScale(Vector3 scale)
    {
        if (transform != null)
        {
            transform.localScale = scale;
        }
    }

    /// <summary>
    /// Recurses through the whole subtree but skips the hit box child and its descendants, so the
    /// hit area keeps whatever state it has.
    /// </summary>
    public void setChildren(bool val)
    {
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i] != hitBox)
            {
                children[i].set(val);
                children[i].setChildren(val);
            }
        }
    }

    /// <summary>
    /// Disabling turns off both text and texture, but enabling an item that has text returns early
    /// and leaves its texture's enabled flag unchanged.
    /// </summary>
    public void set(bool val)
    {
        isEnabled = val;
        if (guiText != null)
        {
            guiText.enabled = val;
            if (val)
            {
                return;
            }
        }
        if (guiTexture != null)
        {
            guiTexture.enabled = val;
        }
    }

    public void resetColor()
    {
        guiText.color = origColor;
    }

    public void resetScale()
    {
        transform.localScale = origScale;
    }

    public void resetPosition()
    {
        transform.localPosition = origPosition;
    }

    public void scaleUp()
    {
        float scaleSpeed = 15;
        setScale(Vector3.Lerp(transform.localScale, origScale, score.deltaTime * scaleSpeed));
    }

    public bool clicked(float close)
    {
        // GUI element positions are viewport coordinates, so they are converted to pixels before
        // comparing with the touch. The radius is close times the average screen side: on
        // 1920x1080, close 0.1 gives 150 pixels.
        Vector3 viewPos = _setup.cam.ViewportToScreenPoint(transform.position);
        viewPos.z = 0;
        float screenSize = (Screen.width + Screen.height) / 2f;
        float dist = screenSize * close;
        if (guiText.enabled && Vector3.Distance(viewPos, control.touchPosition()) < dist)
        {
            return true;
        }
        return false;
    }

    public bool clicked()
    {
        // The hit box child's texture takes precedence over the item's own texture; text-only
        // items fall back to the text's rectangle and log an error.
        Rect rect;
        if(hitBox != null)
        {
            rect = hitBox.guiTexture.GetScreenRect();
        }
        else if (guiTexture != null)
        {
            rect = guiTexture.GetScreenRect();
        }
        else
        {
            rect = guiText.GetScreenRect();
            Debug.Log("ERROR! Button requires guitexture!");
        }
        if (rect.Contains(control.touchPosition(), true))
        {
            return true;
        }
        return false;
    }

    public void fullAlpha()
    {
        Color col = guiText.color;
        col.a = 1;
        guiText.color = col;

        for (int i = 0; i < children.Count; i++)
        {
            children[i].fullAlpha();
        }
    }

    /// <summary>
    /// Moves alpha a fraction 3.5 * deltaTime toward zero per call, about 6% of what remains per
    /// frame at 60 fps, so the fade slows near zero; every item in the subtree needs a GUIText.
    /// </summary>
    public void depleteAlpha()
    {
        Color col = guiText.color;
        col.a = Mathf.Lerp(col.a, 0, Time.deltaTime * 3.5f);
        guiText.color = col;

        for (int i = 0; i < children.Count; i++)
        {
            children[i].depleteAlpha();
        }
    }

    public static GUIItem escape = new GUIItem();
    public static List<GUIItem> touchingItems = new List<GUIItem>();
    /// <summary>
    /// Among registered items whose rectangles contain the touch, returns the one whose centre is
    /// nearest to it, or null if none is hit. control.touchedButton runs whenever a nearer hit
    /// replaces the current choice.
    /// </summary>
    public static GUIItem touchingItem()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            return escape;
        }

        float closestVal = 100000000;
        GUIItem item = null;

        for (int i = 0; i < touchingItems.Count; i++)
        {
            if (touchingItems[i].clicked())
            {
                float dist = Vector2.Distance(control.touchPosition(), _setup.cam.ViewportToScreenPoint(touchingItems[i].transform.position));
                if (dist < closestVal)
                {
                    closestVal = dist;
                    item = touchingItems[i];

                    control.touchedButton();
                }
            }
        }
        return item;
    }
}
