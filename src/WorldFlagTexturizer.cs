using UnityEngine;

/// <summary>
/// Shows one flag of the scene's WorldFlagMain sheets on this object's material. A flag asked for
/// before the sheets have loaded is kept and put on as soon as they have.
/// </summary>
public class WorldFlagTexturizer : MonoBehaviour {

	private WorldFlagMain m_flags = null;
	private int m_countryIndex = -1;
	private bool m_pending = false;

	/// <summary>
	/// Shows flag countryIndex now if the flags have loaded, else once they have.
	/// </summary>
	public void SetTextureDelayed(int countryIndex) {

		m_countryIndex = countryIndex;
		m_pending = true;

		TryApply();
	}

	void Update() {

		if(m_pending) {
			TryApply();
		}
	}

	private void TryApply() {

		if(m_flags == null) {
			m_flags = (WorldFlagMain)FindObjectOfType(typeof(WorldFlagMain));
		}

		if(m_flags == null || !m_flags.loaded) {
			return;
		}

		// The sheets are tiled: the scale picks one tile's size, the offset which tile.
		Material material = renderer.material;
		material.mainTexture = m_flags.GetTexture(m_countryIndex);
		material.mainTextureScale = m_flags.textureScale;
		material.mainTextureOffset = m_flags.GetTextureOffset(m_countryIndex);

		m_pending = false;
	}
}
