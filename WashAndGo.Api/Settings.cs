/*
 * Holds two name-keyed blacklists and a static Instance that stays null until something assigns
 * it.
 */
using System;
using System.Collections.Generic;

namespace WashAndGo.Api
{
    public class Settings
    {
        public Dictionary<string, DateTime?> NotDeletableBlacklist { get; set; } =
            new Dictionary<string, DateTime?>();

        public Dictionary<string, bool> CleanerBlacklist { get; set; } = new Dictionary<string, bool>();

        public static Settings Instance { get; set; }
    }
}
