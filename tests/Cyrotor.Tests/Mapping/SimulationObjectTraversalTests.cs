/*
 * Checks that traversing the "City" XML mapping builds a GameObject for a simulation object from
 * registered prefabs, shaders and textures, picking nodes by the object's descriptors. Build looks
 * up the mapping, runs a traversal for the object and returns the GameObject it made. The test
 * registers resources in steps so the same mapping is built first with only prefabs and then with
 * a shader and a texture.
 */
namespace Cyrotor.Tests.Mapping
{
    using Cyrotor.Tests.Simulation;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Simulation;
    using Cyrotor.Unity.View.Mapping;
    using Cyrotor.Unity.View.Mapping.Xml;
    using UnityEngine;
    using Xunit;

    public class SimulationObjectTraversalTests
    {
        private static GameObject Build(SimulationObject simulationObject)
        {
            XmlMapping mapping;
            Databases.GetDatabase<XmlMapping>().TryGetValue("City", out mapping);
            var traversal = new SimulationObjectTraversal { SimulationObject = simulationObject };
            traversal.Traverse(mapping.Nodes);
            return traversal.GameObject;
        }

        [Fact]
        public void TraversalBuildsTheMappedGameObjectWithItsAddIns()
        {
            SimulationData.Boot();
            var prefab = new GameObject("City");
            // The prefab has one material named "City-base_Roof", which later gets the registered
            // shader and roof texture.
            prefab.AddComponent<Renderer>().materials = new[] { new Material((Shader)null) { name = "City-base_Roof" } };
            Resources.Register("Prefabs/City", prefab);
            Resources.Register("Prefabs/Walls", new GameObject("Walls"));
            Resources.Register("Prefabs/Tower", new GameObject("Tower"));
            Resources.Register("Prefabs/Ruins", new GameObject("Ruins"));
            // Built before any shader or texture is registered; the mapped name is already
            // "CityNorth".
            Assert.Equal("CityNorth", Build(SimulationData.Object("City", "ClassCity")).name);
            var shader = new Shader { properties = new[] { "_MainTex", "_BumpMap" } };
            Resources.Register("Shaders/Diffuse", shader);
            var texture = new Texture2D(1, 1);
            Resources.Register("Textures/CityNorth_Roof_DIFF", texture);

            // With the walls descriptor the city is scaled by 2, its material takes the registered
            // shader and the roof texture as _MainTex, _BumpMap stays null because no texture was
            // registered for it, and a Walls child holds a Tower.
            GameObject city = Build(SimulationData.Object("City", "ClassCity", "CityImprovementWalls"));
            Assert.Equal("CityNorth", city.name);
            Assert.Equal(Vector3.one * 2f, city.transform.localScale);
            Material material = city.GetComponent<Renderer>().materials[0];
            Assert.Same(shader, material.shader);
            Assert.Same(texture, material.GetTexture("_MainTex"));
            Assert.Null(material.GetTexture("_BumpMap"));
            Assert.Equal("Tower", city.transform.Find("Walls").GetChild(0).name);

            // Without the walls descriptor no child objects are added.
            Assert.Equal(0, Build(SimulationData.Object("City", "ClassCity")).transform.childCount);
            // An empire object maps to the Ruins prefab.
            Assert.Equal("Ruins", Build(SimulationData.Object("Empire", "ClassEmpire")).name);
        }
    }
}
