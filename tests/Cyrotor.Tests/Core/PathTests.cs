/*
 * Tests of tag-path navigation over a small object tree: descending by tag tokens, inverted and
 * global marks, climbing with dot directives, and stopping where a node's ModifierForward setting
 * blocks a given semantic. Node supplies the parent, children, tags and forwarding setting that
 * Path<Node> walks, and the fixture builds one shared tree in the constructor. The Find helpers
 * join the names of the matched nodes with spaces, so each expected string checks both which nodes
 * matched and their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Path;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class PathTests
    {
        public class Node : IPathCompliant<Node>
        {
            /// <summary>
            /// Sets Parent on every child, so paths can climb as well as descend.
            /// </summary>
            public Node(string name, string tags, ModifierForwardType forward, params Node[] children)
            {
                this.Name = name;
                this.Tags = (Tags)tags;
                this.ModifierForward = forward;
                this.Children = new List<Node>(children);
                foreach (Node child in children)
                {
                    child.Parent = this;
                }
            }

            public string Name { get; private set; }
            public ModifierForwardType ModifierForward { get; private set; }
            public Node Parent { get; private set; }
            public Tags Tags { get; private set; }
            public List<Node> Children { get; private set; }
        }

        /// <summary>
        /// A path whose global-tag check reports Night as present, which is what makes the #Night
        /// entries pass.
        /// </summary>
        private class NightPath : Path<Node>
        {
            public NightPath(string path) : base(path)
            {
            }

            protected override bool GlobalTagsContains(StaticString tag)
            {
                return tag == (StaticString)"Night";
            }
        }

        private readonly Node world;
        private readonly Node district;
        private readonly Node city2;

        /// <summary>
        /// Tree: world → empire1 (Empire, Player) → city1 (Capital) → district, and empire1 → city2
        /// (ChildrenOnly); world → empire2 (ParentOnly) → city3 (Capital).
        /// </summary>
        public PathTests()
        {
            this.district = new Node("district", "District", ModifierForwardType.Both);
            this.city2 = new Node("city2", "City", ModifierForwardType.ChildrenOnly);
            this.world = new Node("world", "World", ModifierForwardType.Both,
                new Node("empire1", "Empire,Player", ModifierForwardType.Both,
                    new Node("city1", "City,Capital", ModifierForwardType.Both, this.district),
                    this.city2),
                new Node("empire2", "Empire", ModifierForwardType.ParentOnly,
                    new Node("city3", "City,Capital", ModifierForwardType.Both)));
        }

        private static string Find(Path<Node> path, Node start, PathNavigatorSemantic semantic = PathNavigatorSemantic.CheckValidity)
        {
            return string.Join(" ", path.GetValidatedObjects(start, semantic).Select(node => node.Name));
        }

        private static string Find(string path, Node start, PathNavigatorSemantic semantic = PathNavigatorSemantic.CheckValidity)
        {
            return Find(new Path<Node>(path), start, semantic);
        }

        [Fact]
        public void TagTokensDescendFromTheStart()
        {
            // The first token is matched by the start node itself, so World matches world and the
            // search continues with its children.
            Path<Node> cities = new Path<Node>("World/Empire/City");

            Assert.Equal("city1 city2 city3", Find(cities, this.world));
            Assert.Equal(3f, cities.CountValidatedObjects(this.world));
            Assert.Equal("city1", cities.GetFirstValidatedObject(this.world).Name);
            // A comma joins entries that must all be present, so Empire,Player keeps only empire1.
            Assert.Equal("city1 city2", Find("World/Empire,Player/City", this.world));
            // The empty entry between the slashes lets Capital reach the cities below the empires
            // without naming that level.
            Assert.Equal("city1 city3", Find("World//Capital", this.world));
            Assert.False(new Path<Node>("World/Empire/Town").IsSimulationObjectValid(this.world));
            // An empty path validates the start node itself.
            Assert.Same(this.district, new Path<Node>(string.Empty).GetFirstValidatedObject(this.district));
        }

        [Fact]
        public void InvertedAndGlobalMarksChangeHowAnEntryPasses()
        {
            // The ! entry passes only where the tag is absent, leaving empire2 and its city3.
            Assert.Equal("city3", Find("World/!Player/City", this.world));
            // With the default path, #Night is not present, so the plain entry blocks everything
            // and the inverted entry lets everything through; NightPath reverses both results.
            Assert.Equal(string.Empty, Find("World/#Night/City", this.world));
            Assert.Equal("city1 city2 city3", Find("World/!#Night/City", this.world));
            Assert.Equal("city1 city2 city3", Find(new NightPath("World/#Night/City"), this.world));
            Assert.Equal(string.Empty, Find(new NightPath("World/!#Night/City"), this.world));
            // ToString drops the spaces and the tab, and keeps the marks in the order !#.
            Assert.Equal("World/!#Night,City", new Path<Node>("World / !#Night ,\tCity").ToString());
        }

        [Fact]
        public void ParentFirstParentAndRootDirectivesClimb()
        {
            // Each . moves to the parent before the next entry is checked: one step from district
            // reaches city1, and two steps reach empire1.
            Assert.Equal("city1", Find("./Capital", this.district));
            Assert.Equal("empire1", Find("././Empire", this.district));
            // city1 is not an Empire, so a single step finds nothing.
            Assert.Equal(string.Empty, Find("./Empire", this.district));
            // .. finds the nearest ancestor that matches the next entry, and the start node
            // counts, as the District case shows.
            Assert.Equal("empire1", Find("../Empire", this.district));
            Assert.Equal("district", Find("../District", this.district));
            // ... jumps to the root of the tree.
            Assert.Equal("world", Find("...", this.district));
            Assert.Equal("empire1 empire2", Find(".../World/Empire", this.district));
        }

        [Fact]
        public void SemanticsStopAtModifierForwardLimits()
        {
            // WriteModifier does not pass down through empire2 (ParentOnly), which drops city3;
            // ReadValue does not accept city2 (ChildrenOnly), which drops it.
            Assert.Equal("city1 city2", Find("World/Empire/City", this.world, PathNavigatorSemantic.WriteModifier));
            Assert.Equal("city1 city3", Find("World/Empire/City", this.world, PathNavigatorSemantic.ReadValue));
            // WriteModifier cannot climb out of city2 (ChildrenOnly), while the default
            // CheckValidity ignores the limit.
            Assert.Equal(string.Empty, Find("./Empire", this.city2, PathNavigatorSemantic.WriteModifier));
            Assert.Equal("empire1", Find("./Empire", this.city2));
        }

        [Fact]
        public void EntriesPastTheEighthKeepTheirMarks()
        {
            // Ten entries in one token, with the inverted mark on the tenth.
            Path<Node> path = new Path<Node>("a,b,c,d,e,f,g,h,i,!j");

            Assert.True(path.ValidateTagsAt((Tags)"a,b,c,d,e,f,g,h,i", 0));
            // Having j makes validation fail, so the ! mark on an entry past the eighth still
            // applies.
            Assert.False(path.ValidateTagsAt((Tags)"a,b,c,d,e,f,g,h,i,j", 0));
            Assert.True(path.ContainsAt((StaticString)"j", 0));
            // The path has one token, so index 1 and index -1 both throw
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => path.ValidateTagsAt(new Tags(), 1));
            Assert.Throws<ArgumentOutOfRangeException>(() => path.ContainsAt((StaticString)"a", -1));
        }
    }
}
