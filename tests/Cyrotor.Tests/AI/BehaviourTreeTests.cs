/*
 * Tests the behaviour tree's controllers (sequence, selector, loop, parallel), the inverting
 * decorator, Reset and Release, copying of a shared root, and reset on a result. Leaf returns
 * scripted states and counts its executions, resets and release; Node attaches children to a
 * controller. Trees built with false as the second argument run the very nodes given to them,
 * which is why the tests can read state such as sequence.Index afterwards, while the one-argument
 * constructor in TreesBuiltFromOneRootKeepTheirOwnState leaves the template untouched.
 */
using System.Collections.Generic;

using Cyrotor.Unity.AI.BehaviourTree;

using Xunit;

namespace Cyrotor.Tests.AI
{
	public class BehaviourTreeTests
	{
		[Fact]
		public void ControllersReturnWhatTheirChildrenReturn()
		{
			// A sequence stops at a Running child (first Execute) and at the first Failure (second
			// Execute, once the running leaf succeeds), so the last leaf never runs.
			Leaf running = new Leaf(State.Running, State.Success);
			Leaf skipped = new Leaf(State.Success);
			BehaviourTree tree = new BehaviourTree(Node(new BehaviourTreeNode_Sequence(), new Leaf(State.Success), running, new Leaf(State.Failure), skipped), false);
			Assert.True(tree.Initialize());
			Assert.Equal(State.Running, tree.Execute());
			Assert.Equal(State.Failure, tree.Execute());
			Assert.Equal(0, skipped.Executions);

			// A selector stops at its first Success; when every child fails it fails, and the
			// shared skipped leaf still never runs.
			tree = new BehaviourTree(Node(new BehaviourTreeNode_Selector(), new Leaf(State.Failure), new Leaf(State.Success), skipped), false);
			Assert.Equal(State.Success, tree.Execute());
			tree = new BehaviourTree(Node(new BehaviourTreeNode_Selector(), new Leaf(State.Failure), new Leaf(State.Failure)), false);
			Assert.Equal(State.Failure, tree.Execute());
			Assert.Equal(0, skipped.Executions);

			Leaf counted = new Leaf(State.Success);
			// LoopCount 3 runs the child three times and leaves LoopNumber at 3.
			BehaviourTreeNode_Loop loop = Node(new BehaviourTreeNode_Loop { LoopCount = 3 }, counted);
			Assert.Equal(State.Success, new BehaviourTree(loop, false).Execute());
			Assert.Equal(3, counted.Executions);
			Assert.Equal(3, loop.LoopNumber);

			Leaf inner = new Leaf(State.Success);
			// With two children, the loop still reaches the nested sequence's leaf on each of its
			// three passes.
			loop = Node(new BehaviourTreeNode_Loop { LoopCount = 3 }, new Leaf(State.Success), Node(new BehaviourTreeNode_Sequence(), inner));
			Assert.Equal(State.Success, new BehaviourTree(loop, false).Execute());
			Assert.Equal(3, inner.Executions);
		}

		[Fact]
		public void ParallelCompletesByItsPolicy()
		{
			// Policy One: the Success of one child completes the parallel even though its sibling
			// is still Running.
			BehaviourTree tree = Parallel(CompletionPolicy.One, new Leaf(State.Running), new Leaf(State.Success));
			Assert.Equal(State.Success, tree.Execute());

			// Policy All: one Failure ends the parallel with Failure.
			tree = Parallel(CompletionPolicy.All, new Leaf(State.Running), new Leaf(State.Failure));
			Assert.Equal(State.Failure, tree.Execute());

			// Policy All waits: Running until the late leaf succeeds on its second execution.
			Leaf late = new Leaf(State.Running, State.Success);
			tree = Parallel(CompletionPolicy.All, new Leaf(State.Success), late);
			Assert.Equal(State.Running, tree.Execute());
			Assert.Equal(State.Success, tree.Execute());
			Assert.Equal(2, late.Executions);
		}

		[Fact]
		public void InvertedDecoratorSwapsSuccessAndFailure()
		{
			// The Condition applies Inverse itself; Running passes through Inverse unchanged.
			Assert.Equal(State.Failure, new BehaviourTree(new Condition(true) { Inversed = true }).Execute());
			Assert.Equal(State.Success, new BehaviourTree(new Condition(false) { Inversed = true }).Execute());
			Assert.Equal(State.Running, new Condition(true).Inverse(State.Running));
		}

		[Fact]
		public void ResetStartsTheChildrenAgainAndReleaseDropsTheRoot()
		{
			Leaf first = new Leaf(State.Success);
			Leaf second = new Leaf(State.Failure);
			BehaviourTreeNode_Sequence sequence = Node(new BehaviourTreeNode_Sequence(), first, second);
			BehaviourTree tree = new BehaviourTree(sequence, false);
			// The sequence stops at its second child, so Index is 1.
			Assert.Equal(State.Failure, tree.Execute());
			Assert.Equal(1, sequence.Index);

			// Reset sets Index back to 0 and resets the children, so the first leaf runs again on
			// the next Execute.
			tree.Reset();
			Assert.Equal(0, sequence.Index);
			Assert.Equal(1, first.Resets);
			Assert.Equal(State.Failure, tree.Execute());
			Assert.Equal(2, first.Executions);

			// Release reaches every child and drops the root; a tree with no root gives Failure.
			tree.Release();
			Assert.True(first.Released && second.Released);
			Assert.Null(tree.Root);
			Assert.Equal(State.Failure, tree.Execute());
		}

		[Fact]
		public void TreesBuiltFromOneRootKeepTheirOwnState()
		{
			// Both trees use the one-argument constructor on the same template, so each executes
			// its own copy.
			BehaviourTreeNode_Sequence template = Node(new BehaviourTreeNode_Sequence(), Node(new BehaviourTreeNode_Sequence(), new Leaf(State.Success), new Leaf(State.Running)));
			BehaviourTree first = new BehaviourTree(template);
			BehaviourTree second = new BehaviourTree(template);
			Assert.Equal(State.Running, first.Execute());

			// The first tree's nested sequence stopped at the Running leaf, Index 1; the second
			// tree's copy and the template stay at 0.
			Assert.Equal(1, ((BehaviourTreeNode_Sequence)((BehaviourTreeNodeController)first.Root).Children[0]).Index);
			Assert.Equal(0, ((BehaviourTreeNode_Sequence)((BehaviourTreeNodeController)second.Root).Children[0]).Index);
			Assert.Equal(0, ((BehaviourTreeNode_Sequence)template.Children[0]).Index);
		}

		[Fact]
		public void AControllerSetToResetOnAResultRunsAgain()
		{
			Leaf retried = new Leaf(State.Failure, State.Success);
			// The leaf fails first; with ResetOnFailure the selector resets it (one reset) and
			// runs it again, and it succeeds on the second execution.
			BehaviourTreeNode_Selector selector = Node(new BehaviourTreeNode_Selector { ResetOnFailure = true }, retried);
			Assert.Equal(State.Success, new BehaviourTree(selector, false).Execute());
			Assert.Equal(2, retried.Executions);
			Assert.Equal(1, retried.Resets);
		}

		private static BehaviourTree Parallel(CompletionPolicy policy, params BehaviourTreeNode[] children)
		{
			BehaviourTree tree = new BehaviourTree(Node(new BehaviourTreeNode_Parallel { CompletionPolicy = policy }, children), false);
			// Initialize is checked to succeed before the first Execute.
			Assert.True(tree.Initialize());
			return tree;
		}

		private static T Node<T>(T controller, params BehaviourTreeNode[] children) where T : BehaviourTreeNodeController
		{
			// Returns the controller with its own type, so calls can nest and tests can keep a
			// typed handle.
			controller.Children = children;
			return controller;
		}

		/// <summary>A leaf that returns its states in turn, the last one from then on.</summary>
		private class Leaf : BehaviourTreeNode
		{
			private readonly Queue<State> states;

			public Leaf(params State[] states)
			{
				this.states = new Queue<State>(states);
			}

			public int Executions { get; private set; }

			public int Resets { get; private set; }

			public bool Released { get; private set; }

			public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
			{
				this.Executions++;
				// Dequeues while more than one state remains and then keeps peeking the last:
				// (Running, Success) gives Running, Success, Success, and so on.
				return this.states.Count > 1 ? this.states.Dequeue() : this.states.Peek();
			}

			/// <summary>
			/// Only counts; the queue is not refilled, so a reset leaf continues from where it was.
			/// </summary>
			public override void Reset()
			{
				this.Resets++;
			}

			public override void Release()
			{
				this.Released = true;
			}
		}

		/// <summary>
		/// A decorator with no child that returns a fixed result and inverts it when Inversed is
		/// set.
		/// </summary>
		private class Condition : BehaviourTreeNode_Decorator
		{
			private readonly bool value;

			public Condition(bool value)
			{
				this.value = value;
			}

			public override State Execute(BehaviourTree behaviourTree, params object[] parameters)
			{
				State state = this.value ? State.Success : State.Failure;
				return this.Inversed ? this.Inverse(state) : state;
			}
		}
	}
}
