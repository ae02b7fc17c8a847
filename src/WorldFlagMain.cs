/*
 * Maps flag codes to cells of a grid laid over a set of flag textures. Awake sets the grid size
 * and parses the XML order list into a code-to-index lookup. It then loads the listed animation
 * assets through WorldFlagAnimation. IndexOfISO turns a code into an index, which GetTexture and
 * GetTextureOffset turn into a texture sheet and a UV offset.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class WorldFlagMain : MonoBehaviour
{
	public Texture[] textures;
	public int count;
	private Vector2 _scale;
	
	public TextAsset flagXml;
	
	public TextAsset[] animationsToLoad;
	
	public string[] flagIndexes;
	
	public Dictionary<string, int> flagLookup = new Dictionary<string, int>();
	
	private XmlDocument doc = new XmlDocument();
	
	private bool shapesLoaded;
	
	public int shapeLoadCount = 999;
	
	private float dx = -1, dy = -1;
	void Awake()
	{
		dx = 4f;
		dy = 6.0235295f;
		
		_scale = new Vector2(1 / dx, 1 / dy);
		// Only whole cells count per sheet, so floor(4) times floor(6.0235295) gives 24.
		count = (int)(Mathf.Floor(dx)*Mathf.Floor(dy));
		
		
		if(flagXml != null && flagXml.text != string.Empty)
		{
			doc.LoadXml(flagXml.text);
			var n = doc.SelectSingleNode("//flags/order").FirstChild;

			if (n != null)
			{
				flagIndexes = n.Value.Split(',');

				for (var i = 0; i < flagIndexes.Length; ++i)
				{
					// Keys are trimmed and upper-cased to match the normalised code IndexOfISO
					// looks up, and each value is the position in the order list.
					flagLookup.Add(flagIndexes[i].Trim().ToUpper(), i);
				}
			}
		}
	
		for (var i = 0; i < animationsToLoad.Length; ++i)
		{
			WorldFlagAnimation.Add(animationsToLoad[i]);
		}
		
		shapesLoaded = WorldFlagAnimation.readXML(10000);
	}
	
	public Vector2 textureScale{
		get{
			return _scale;
		}
	}
	
	private string _name = string.Empty;
	public string textureName{
		get{
			return _name;
		}
	}
	
	public Texture GetTexture(int idx)
	{
		if(idx == -1)return null;
		
		Texture tex = null;
		int i = 0;
	
		// Each pass moves to the next sheet, so with 24 cells index 50 lands on textures[2].
		while(idx >= count){
			idx-=count;
			++i;
		}
		
		if(i < textures.Length)
			tex = textures[i];
		
		if(tex != null)
			return tex;
		
		return null;
	}
	
	public string RandomFlag()
	{
		return flagIndexes[Random.Range(0, flagIndexes.Length)];
	}
	
	public Vector2 GetTextureOffset(int idx)
	{
		while(idx >= count)
			idx-=count;
			
		float row = Mathf.Floor(idx / (float)dx);
		float column = idx - row*dx;
		
		// Rows count from the top of the texture, so V is flipped: index 6 gives row 1, column 2,
		// offset (0.5, 1 - 2/dy).
		return new Vector2(column*_scale.x, dy*_scale.y-((row+1)*_scale.y));
	}
	
	public bool loaded{
		get{
			return shapesLoaded;
		}
	}
	
	public int percLoaded{
		get{
			return WorldFlagAnimation.percLoaded;
		}
	}
	
	public Vector2 textureSize{
		get{
			return new Vector2(textures[0].width, textures[0].height);
		}
	}
	
	
	public int IndexOfISO(string code)
	{
		if(doc.DocumentElement != null)
		{
			var n = doc.SelectSingleNode("//flags/values/value[short = \"" + code.Trim().ToUpper() + "\"]");
			
			if (n != null)
			{
				// Stores the matched entry's full name for textureName before the index is
				// returned.
				_name = n.SelectSingleNode("full").FirstChild.Value;
				
				return flagLookup[code.Trim().ToUpper()];
			}
		}
		
		return -1;
	}
	
	private void Update()
	{
	}
}
