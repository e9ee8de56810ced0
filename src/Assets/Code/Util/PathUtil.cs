/*
 * Builds the game's file system paths. The data path is empty until Initialize sets it, and
 * GetDataPath and every method built on it (logic, lang, and gamedata when there is no override)
 * throw until then. GetUserPath and a game-data override do not depend on Initialize.
 */
using System;
using System.IO;
using UnityEngine;

namespace GalsaNia.BlackMirror.Util
{
	public static class PathUtil
	{
		private const string GAME_NAME = "BlackMirror";
		private static string _gameDataPathOverride = null;
		private static string _dataPath = null;
		
		public static bool IsInitialized
		{
            get 
            { 
				// Uses the same null-or-empty test as GetDataPath, so checking this first avoids
				// that method's exception.
				return _dataPath != null && !_dataPath.Equals(string.Empty); 
			}
		}

		/// <summary>
		/// Folds the tokens left to right with Path.Combine, starting from an empty string. Zero
		/// tokens give an empty string, and a rooted token discards everything before it.
		/// </summary>
		public static string Combine(params string[] tokens)
		{
			string path = string.Empty;
			for(int i = 0; i < tokens.Length; i++)
			{
				path = Path.Combine(path, tokens[i]);
			}
			return path;
		}

        public static string GetLogicPath()
        {
			return Combine(GetDataPath(), "logic");
        }

        public static string GetDataPath()
        {
			if(_dataPath == null || _dataPath.Equals (string.Empty))
			{
				throw new Exception("PathUtil was not initialized!");
			}
			
			return _dataPath;
        }

		/**
		 * Allows to override the default path for the game data.
		 * Passing null clears the previous override and restores the default behavior.
		 **/
		public static void OverrideGameDataPath (string path)
		{
			_gameDataPathOverride = path;
		}
		
		internal static string GetGameDataPath()
		{
			// When an override is set, it is returned as is, even if Initialize has not run.
			if (_gameDataPathOverride != null) {
				return _gameDataPathOverride;
			} else {
				return Combine(GetDataPath(), "gamedata");
			}
		}

		internal static string GetUserPath()
		{
			// Resolves to a "BlackMirror" folder inside the system's Personal folder; the snapshot
			// folders are built under it.
			return Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), GAME_NAME );
		}

		public static void Initialize()
		{
			// explicitly set the path to a default value 
			_dataPath = Combine(Application.dataPath, "..");
		}

		public static string GetBaseLangPath()
		{
			return Combine ( GetDataPath (), "lang" );
		}
		
		public static string GetLangPath( string lang )
		{
			// For example, "en" resolves to <data path>/lang/en.
			return Combine ( GetBaseLangPath (), lang );
		}
	}
}
