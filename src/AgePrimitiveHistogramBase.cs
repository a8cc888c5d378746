/*
 * Holds a value array and an image for histogram primitives, adds the image to an atlas, and
 * updates single values by rank, marking the mesh so a derived class rebuilds it on its next
 * render.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AgePrimitiveHistogramBase : AgePrimitive
{
	public struct AgeHistogramValueDefinition
	{
		public int Rank;

		public float Value;
	}

	public Texture2D Image;

	[SerializeField]
	private float[] privateValues;

	public float[] Values
	{
		get
		{
			return this.privateValues;
		}
		set
		{
			// Reassigning the same array instance still marks the structure dirty, so an array
			// edited in place can be assigned back to force a rebuild.
			if (this.privateValues != value)
			{
				this.privateValues = value;
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyStructure();
				}
			}
			else if (this.privateValues != null)
			{
				for (int i = 0; i < this.privateValues.Length; i++)
				{
					this.privateValues[i] = value[i];
				}
				if (base.AgeMesh != null)
				{
					base.AgeMesh.MarkDirtyStructure();
				}
			}
		}
	}

	private void OnBuildAtlasImages(AgeAtlas atlas)
	{
		if (this.Image != null)
		{
			atlas.AddTexture(this.Image, base.name);
		}
	}

	private void OnApplyValue(AgePrimitiveHistogramBase.AgeHistogramValueDefinition def)
	{
		// Ranks at or past the array end and unchanged values are ignored; the value count stays
		// the same, so no structure rebuild is needed.
		if (this.Values != null && def.Rank < this.Values.Length && this.Values[def.Rank] != def.Value)
		{
			this.Values[def.Rank] = def.Value;
			if (base.AgeMesh != null)
			{
				base.AgeMesh.MarkDirtyVertex();
				base.AgeMesh.MarkDirtyUv();
				base.AgeMesh.MarkDirtyUv2();
			}
		}
	}
}
