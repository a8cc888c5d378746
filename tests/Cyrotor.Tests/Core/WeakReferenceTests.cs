/*
 * Tests that the weak reference wrapper converts to and from its target in both directions, and
 * how it handles null targets and null wrappers.
 */
using System;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class WeakReferenceTests
    {
        [Fact]
        public void WrapsAndUnwrapsTheTarget()
        {
            // The local target stays in use until the Assert.Same calls, so the garbage collector
            // cannot clear the reference in between.
            Uri target = new Uri("http://localhost/");
            Cyrotor.WeakReference<Uri> reference = target;
            Uri unwrapped = reference;

            Assert.Same(target, unwrapped);
            Assert.Same(target, reference.Target);

            // Clearing Target makes the conversion give null, and a null wrapper also converts to
            // null.
            reference.Target = null;
            unwrapped = reference;
            Assert.Null(unwrapped);
            unwrapped = (Cyrotor.WeakReference<Uri>)null;
            Assert.Null(unwrapped);
            // Wrapping a null target throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => { Cyrotor.WeakReference<Uri> none = (Uri)null; });
        }
    }
}
