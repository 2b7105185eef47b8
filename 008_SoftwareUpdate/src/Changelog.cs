/*
 * Holds a changelog's location, its text and that text's format.
 */
using System;

namespace SoftwareUpdate
{
    class Changelog
    {
        public Uri Uri { get; set; }
        public string Text { get; set; }
        public ChangelogFormat Format { get; set; }
    }
}
