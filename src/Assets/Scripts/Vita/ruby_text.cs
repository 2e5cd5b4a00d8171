/*
 * Shows small reading text above spans of a UI Text. The source text marks each span as
 * [base'reading]. OnEnable strips this markup with cut_ruby, records each span's first and last
 * character indices, and creates one prefab Text per reading as a child. When the Text rebuilds
 * its mesh, ModifyMesh finds each character's centre and places each reading above the middle of
 * its span. OnDisable and OnDestroy destroy the created children.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ruby_text : UIBehaviour, IMeshModifier
{
	[SerializeField]
	private GameObject ruby_prefab;
	
	private int ruby_alot = 0;
	
	private struct ruby_data{
		public int num1, num2;
		public string txt;
	};
	/// <summary>
	/// Fixed capacity of 10 annotations and 400 character quads; more input would index past these
	/// arrays.
	/// </summary>
	private GameObject []ruby_txt = new GameObject[10];
	private ruby_data[]ruby_d = new ruby_data[10];
	private Vector2[] mojipos = new Vector2[400];
	private string src_text, cut_text;

	public void OnEnable(){
		base.OnEnable ();
		// cut_ruby writes each annotation at index ruby_alot, so the count restarts at zero before
		// parsing.
		ruby_alot = 0;
		string cur_text = GetComponent<Text>().text;
		// If the Text still shows the previously stripped text, the stored source with its markup
		// is parsed again. Any other text is taken as a new source.
		if (cur_text != cut_text) src_text = cur_text;
		cut_text = cut_ruby(src_text);
		GetComponent<Text>().text = cut_text;
		
		for (int i = 0; i < ruby_alot; i++) {
			ruby_txt[i] = Instantiate(ruby_prefab);
			ruby_txt[i].transform.SetParent(this.transform);
			ruby_txt[i].GetComponent<Text>().text = ruby_d[i].txt;
			ruby_txt[i].transform.SetLocalScale(1f,1f,1f);
		}
	}

	public void OnDisable(){
		base.OnDisable ();
		for (int i = 0; i < ruby_alot; i++) {
			Destroy(ruby_txt[i]);
		}
		ruby_alot = 0;
	}

	public void OnDestroy(){
		base.OnDestroy ();
		for (int i = 0; i < ruby_alot; i++) {
			Destroy(ruby_txt[i]);
		}
	}

	public void ModifyMesh(Mesh mesh)
	{
	}
	public void ModifyMesh(VertexHelper verts)
	{
		
		if (!IsActive())
		{
			return;
		}
		var stream = new System.Collections.Generic.List<UIVertex>();
		verts.GetUIVertexStream(stream);
		ModifyVertices(stream);
		verts.Clear();
		verts.AddUIVertexTriangleStream(stream);
	}
	void ModifyVertices(System.Collections.Generic.List<UIVertex> vertexList)
	{
		int num = 0;
		// Each character quad is six stream vertices forming two triangles. Vertices i and i+2 are
		// opposite corners, so their midpoint is the character centre.
		for (int i = 0; i < vertexList.Count; i += 6) {
			mojipos[num] = new Vector2((vertexList[i].position.x + vertexList[i+2].position.x) * 0.5f , 
			                           (vertexList[i].position.y + vertexList[i+2].position.y) * 0.5f );
			num++;
		}
		// Readings sit 0.8 of the font size above the span centre: for example, 24 units at size
		// 30.
		float addposy = GetComponent<Text>().fontSize * 0.8f;
		for (int i = 0; i < ruby_alot; i++) {
			ruby_txt[i].transform.localPosition = new Vector3( (mojipos[ruby_d[i].num1].x + mojipos[ruby_d[i].num2].x) * 0.5f,
			                                                  (mojipos[ruby_d[i].num1].y + mojipos[ruby_d[i].num2].y) * 0.5f + addposy, 0);
		}
	}

	public string cut_ruby(string txt1)
	{
		// Handles the first [, ' and ] it finds, then recurses on the result until one of them is
		// missing. Trace: a[bc'xy]d becomes abcd, with num1 = 1 (b) and num2 = 4 − 2 = 2 (c,
		// shifted left by the removed bracket), and the reading is xy.
		int num0 = txt1.IndexOf('[');
		int num1 = txt1.IndexOf('\'');
		int num2 = txt1.IndexOf(']');
		if (num0 == -1 || num1 == -1 || num2 == -1) {
			return txt1;
		}
		string txt;
		txt = txt1.Substring(0, num0);
		txt += txt1.Substring(num0+1, num1 - num0 - 1);

		ruby_d [ruby_alot].num1 = num0;
		ruby_d [ruby_alot].num2 = num1 - 2;
		ruby_d [ruby_alot].txt = txt1.Substring(num1+1, num2 - num1 - 1);
		
		txt += txt1.Substring(num2+1);
		ruby_alot++;
		return cut_ruby(txt);
	}
}
