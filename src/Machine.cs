using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the level's moving contraptions. A machine keeps its settings as "key=value,key=value"
/// text; the game and the editor drive it through UpdateFromGame and UpdateFromEditor.
/// </summary>
public class Machine : MonoBehaviour {

	/// <summary>
	/// The pairs read by the last ParseSettings; subclasses read their own keys from here.
	/// </summary>
	protected Dictionary<string, string> m_values = new Dictionary<string, string>();

	/// <summary>
	/// Reads text as GetSettings writes it. Each call starts from an empty set, pieces without
	/// '=' are skipped, and a key given twice keeps its last value.
	/// </summary>
	public virtual void ParseSettings(string settingsText) {

		m_values = new Dictionary<string, string>();

		foreach(string piece in settingsText.Split(',')) {

			int equals = piece.IndexOf('=');

			if(equals > 0) {
				m_values[piece.Substring(0, equals)] = piece.Substring(equals + 1);
			}
		}
	}

	/// <summary>
	/// The settings as "key=value" pairs joined by ','. A bare machine has none.
	/// </summary>
	public virtual string GetSettings() {
		return string.Empty;
	}

	public virtual string GetMachineName() {
		return "Machine";
	}

	/// <summary>
	/// Key help for the editor, one "keys - description" line each.
	/// </summary>
	public virtual string GetEditorString() {
		return string.Empty;
	}

	/// <summary>
	/// Called once the machine is placed and its settings parsed.
	/// </summary>
	public virtual void OnStartup() {
	}

	/// <summary>
	/// Called each frame while the machine is the editor's cursor, to read its edit keys.
	/// </summary>
	public virtual void UpdateFromEditor() {
	}

	/// <summary>
	/// Called each frame while the level runs.
	/// </summary>
	public virtual void UpdateFromGame() {
	}
}
