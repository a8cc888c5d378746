/*
 * Tracks registered objects through weak references grouped into a stack of samples, so a later
 * dump can log which of them are still alive. BeginSample pushes a new sample and makes it the one
 * Register adds to. EndSample pops it but never removes base sample 0. Index names the current
 * sample for Dump. Every public method carries Conditional("UNITY_EDITOR_NOT"), so calls to them
 * are compiled out unless that symbol is defined where they are called.
 */
namespace Cyrotor.Debug
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;

    public static class Memory
    {
        /// <summary>
        /// One list per sample, with sample 0 as the base; weak references let tracked objects be
        /// collected, so only objects still held elsewhere stay alive.
        /// </summary>
        private static List<List<WeakReference>> references;
        /// <summary>
        /// Index of the sample Register adds to, which is always the last list.
        /// </summary>
        private static int index;

        /*
         * Public properties
         */

        static Memory()
        {
            references = new List<List<WeakReference>>();
            index = references.Count;
            references.Add(new List<WeakReference>());
        }

        public static int Index
        {
            get
            {
                return index;
            }
        }

        /*
         * Public methods
         */

        [Conditional("UNITY_EDITOR_NOT")]
        public static void BeginSample()
        {
            references.Add(new List<WeakReference>());
            index = references.Count - 1;
        }

        [Conditional("UNITY_EDITOR_NOT")]
        public static void Dump(int sample = -1)
        {
            for (int i = 0; i < references.Count; i++)
            {
                if ((sample != -1) && (sample != i))
                {
                    continue;
                }

                Diagnostics.Log("========== Memory dump ({0}) ========================================", i);

                List<WeakReference> sampleReferences = references[i];
                // Dead references are pruned first; Dump doesn't run the garbage collector, so
                // objects that are unreachable but not yet collected are listed too.
                sampleReferences.RemoveAll((WeakReference match) => !match.IsAlive);
                for (int j = 0; j < sampleReferences.Count; j++)
                {
                    object target = sampleReferences[j].Target;

                    if (target != null)
                    {
                        // Retrieve name
                        Type currType = target.GetType();
                        string message = string.Format("Instance of type {0} has not been collected.", currType);
                        // Looks for any public or non-public instance member named Name and
                        // appends its value when that member is a property or field whose string
                        // form is not empty.
                        MemberInfo[] member = currType.GetMember("Name", BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
                        if (member.Length > 0)
                        {
                            string value = string.Empty;
                            if (member[0] is PropertyInfo)
                            {
                                var prop = (member[0] as PropertyInfo);
                                value = Convert.ToString(prop.GetValue(target, null));
                            }
                            if (member[0] is FieldInfo)
                            {
                                var field = (member[0] as FieldInfo);
                                value = Convert.ToString(field.GetValue(target));
                            }
                            if (string.IsNullOrEmpty(value) == false)
                            {
                                message = string.Format("{0}.. with Name = '{1}'.", message, value);
                            }
                        }
                        message = string.Format("{0}.. toString = '{1}'.", message, sampleReferences[j].Target.ToString());

                        Diagnostics.Log(message);
                    }
                }
            }
        }

        [Conditional("UNITY_EDITOR_NOT")]
        public static void EndSample()
        {
            if (references.Count > 1)
            {
                // Popping discards the weak references of the ended sample, so its objects are no
                // longer reported.
                references.RemoveAt(references.Count - 1);
                index = references.Count - 1;
            }
        }

        [Conditional("UNITY_EDITOR_NOT")]
        public static void Register(object target)
        {
            references[index].Add(new WeakReference(target));
        }

        [Conditional("UNITY_EDITOR_NOT")]
        public static void Reset()
        {
            // Restores the same state as the static constructor: one empty base sample and index
            // 0.
            references = new List<List<WeakReference>>();
            index = references.Count;
            references.Add(new List<WeakReference>());
        }

        [Conditional("UNITY_EDITOR_NOT")]
        public static void Unregister(object target)
        {
            for (int i = references.Count - 1; i >= 0; i--)
            {
                // Searches from the newest sample down and removes only the first live reference
                // to this exact instance, compared by identity, not by Equals.
                int referenceIndex = references[i].FindIndex(match => match.IsAlive && ReferenceEquals(match.Target, target));
                if (referenceIndex >= 0)
                {
                    references[i].RemoveAt(referenceIndex);
                    return;
                }
            }
        }
    }
}
