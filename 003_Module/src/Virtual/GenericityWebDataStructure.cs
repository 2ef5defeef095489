using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
using System;

namespace Virtual
{
	/// <summary>
	/// JS通信数据协议
	/// </summary>
	public struct VirtualWebMessage
	{
		public string RawMessage { get; private set; }
		public string Scheme { get; private set; }
		public string Path { get; private set; }
		public Dictionary<string, string> Args { get; private set; }

		public VirtualWebMessage(string rawMessage) : this()
		{
			this.RawMessage = rawMessage;
			string[] messageSeparator = { "://" };
			string[] components = rawMessage.Split(messageSeparator, StringSplitOptions.None);
			this.Args = new Dictionary<string, string>();

			// A message with no "://" only logs a line: Scheme and Path stay null and Args stays
			// empty.
			if (components.Length >= 2)
			{
				this.Scheme = components[0];
				string messageString = "";
				// Only the first "://" splits off the scheme, so everything after it, including
				// any later "://", belongs to the path or the query.
				messageString = rawMessage.Substring(rawMessage.IndexOf("://", StringComparison.Ordinal) + "://".Length);
				if (messageString.IndexOf("?", StringComparison.Ordinal) != -1)
					this.Path = messageString.Substring(0, messageString.IndexOf("?", StringComparison.Ordinal));
				else
				{
					this.Path = messageString;
					// A message with no "?" has a path and no arguments.
					return;
				}
				string[] keyValuePairs = messageString.Substring(messageString.IndexOf("?", StringComparison.Ordinal) + 1).Split("&"[0]);
				foreach (var keyValuePair in keyValuePairs)
				{
					string[] keyValues = keyValuePair.Split("="[0]);

					// A piece with no "=" is skipped. The value is everything after the first "=",
					// so "k=a=b" gives key "k" with value "a=b" once unescaped.
					if (keyValues.Length > 1)
					{
						string key = WWW.UnEscapeURL(keyValues[0]);
						string value = keyValuePair.Substring(keyValuePair.IndexOf("=", StringComparison.Ordinal) + 1);
						if (this.Args.ContainsKey(key))
						{
							string oldValue = this.Args[key];
							this.Args[key] = oldValue + "," + value;
						}
						else
						{
							this.Args[key] = value;
						}
						this.Args[key] = WWW.UnEscapeURL(value);
					}
				}
			}
			else
			{
				Debug.Log("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
			}
		}


	}

	[AttributeUsage(AttributeTargets.Field)]
	public class VisualPropertyAttribute : Attribute
	{
		public string value { get; private set; }
		public Type type { get; private set; }

		public VisualPropertyAttribute(string value, Type type)
		{
			this.value = value;
			this.type = type;
		}
	}
}
