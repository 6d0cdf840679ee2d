/*
 * Serializable record naming a link, its browser and app targets, and a bundle id.
 */
using System;
using UnityEngine;

[Serializable]
public class ExternalLink
{
    public string Name;
    public string BrowserLink;
    public string AppLink;
    public string BundleId;
}
