/*
 * Looks up localized text in the "string" data store by lowercased key. GetString returns a found
 * value formatted with any args, and returns the key itself when nothing is found. When
 * GameStateSelectServer.stringTest is on, a found value gets a "$" prefix and a missing key an "@"
 * prefix, so the two cases can be told apart on screen.
 */
using UnityEngine;
using System;
using FC;
using FC.DS;
using FC.Net;
using FC.UI;
using Newtonsoft.Json.Linq;

public static class StringUtil
{
	public static bool HasString(string key)
	{
		if(string.IsNullOrEmpty(key))
		{
			return false;
		}
		// Lookups are lowercased, so stored keys must be lowercase to be found.
		key = key.ToLower();
		object val = Facade.Instance.dataStoreManager.GetValue("string", key);
		return (val != null && val is JValue);
	}

	public static string GetString(string key, params object[] args)
	{
		if(string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}

		key = key.ToLower();

		object val = Facade.Instance.dataStoreManager.GetValue("string", key);
		string value  = string.Empty;
		
		if(val != null && val is JValue)
		{
			value = val.ToString();
		}
		
		// An empty stored value counts as missing, so the key is returned in its place.
		if(string.IsNullOrEmpty(value) == false)
		{
			if(GameStateSelectServer.stringTest)
			{
				if(args == null || args.Length < 1)
				{
					return "$" + value;
				}
				
				return "$" + string.Format(value, args);
			}

			if(args == null || args.Length < 1)
			{
				return value;
			}
			
			return string.Format(value, args);
		}

		if(GameStateSelectServer.stringTest)
		{
			return "@" + key;
		}

		return key;
	}
}
