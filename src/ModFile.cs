/*
 * Serializable data for a mod package: a Header with a title and description, and a Content
 * listing included files. Each included file is tagged as a vehicle or a route and carries its own
 * header and content bytes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class ModFile
{
    public enum IncludedFileType
    {
        Vehicle,
        Route
    }

    [Serializable]
    public class Header
    {
        public string title;
        public string description;
    }

    [Serializable]
    public class IncludedFile
    {
        public IncludedFileType fileType;
        public byte[] header;
        public byte[] content;
    }

    [Serializable]
    public class Content
    {
        public List<IncludedFile> includedFiles = new List<IncludedFile>();
    }
}
