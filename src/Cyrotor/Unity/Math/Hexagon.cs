/*
 * Describes a pointy-top regular hexagon and exposes only the unit instance One. Helper's
 * intersection tests add its six vertex offsets to a hex center. GetGeometryPosition maps a row
 * and column to a cell center in the same unit space, shifting odd rows sideways so that they
 * interlock with the rows next to them.
 */
#region Using Directives

using UnityEngine;

#endregion Using Directives

namespace Cyrotor.Unity.Math
{
    public class Hexagon
    {
        public static readonly Hexagon One = new Hexagon(1.0f);

        private Hexagon(float radius)
        {
            this.Radius = radius;
            this.Side = 1.5f*this.Radius;
            this.Height = 2*this.Radius;
            this.Width = Mathf.Sqrt(3)*this.Radius;
            this.Apothem = this.Radius*Mathf.Cos(Mathf.PI/6);

            this.Points = new Vector2[6];
            for (int i = 0; i < 6; i++)
            {
                // Vertices sit at 30°, 90°, …, 330°, counterclockwise with vertex 1 at the top (0,
                // R), so consecutive points form the edges.
                float angle = Mathf.PI/6 + Mathf.PI/3*i; // 30 + 60*i
                float x = this.Radius*Mathf.Cos(angle);
                float y = this.Radius*Mathf.Sin(angle);
                this.Points[i] = new Vector2(x, y);
            }
        }

        public float Apothem { get; private set; }

        public float Height { get; private set; }

        public Vector2[] Points { get; private set; }

        public float Radius { get; private set; }

        public float Side { get; private set; }

        public float Width { get; private set; }

        public static Vector2 GetGeometryPosition(short row, short column)
        {
            Vector2 position = new Vector2();

            Diagnostics.Assert(One != null);

            // The added Apothem and Radius put cell (0, 0) at (0.866, 1), so its left and bottom
            // extents touch zero; row 1, column 0 lands at (1.732, 2.5), since Side (1.5) is used
            // as the row spacing.
            position.x += column*One.Apothem*2 + One.Apothem;
            position.y += row*One.Side + One.Radius;

            if (row % 2 != 0)
            {
                position.x += One.Apothem;
            }

            return position;
        }
    }
}
