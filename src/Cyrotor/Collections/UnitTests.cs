/*
 * Self-checks for the capped collections: each test adds 0 to 3 with a cap of 3 and passes only if
 * 0 was dropped and 1, 2, 3 remain in order, reporting the count and a comma-separated listing
 * either way.
 */
namespace Cyrotor.Collections
{
    using Cyrotor.Test;

    public class UnitTests
    {
        [UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_FixedSizedQueue(UnitTestResult unitTestResult)
        {
            unitTestResult.Start();

            FixedSizedQueue<int> queue = new FixedSizedQueue<int>(3);
            queue.Enqueue(0);
            queue.Enqueue(1);
            queue.Enqueue(2);
            // The fourth Enqueue raises the count to 4, so the queue drops 0, its oldest item.
            queue.Enqueue(3);

            // ToArray lists the items from oldest to newest, so the expected content is 1, 2, 3.
            int[] content = queue.ToArray();
            string str = string.Empty;
            for (int i = 0; i < content.Length; ++i)
            {
                // A separator goes before every item except the first, giving text such as 1, 2,
                // 3.
                if (string.IsNullOrEmpty(str) == false)
                {
                    str += ", ";
                }
                str += content[i];
            }

            if ((queue.Count == 3) && (content[0] == 1) && (content[1] == 2) && (content[2] == 3))
            {
                unitTestResult.Success(string.Format("Count={0} Content={1}", queue.Count, str));
            }
            else
            {
                unitTestResult.Fail(string.Format("Count={0} Content={1}", queue.Count, str));
            }
        }

        [UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_FixedSizedList(UnitTestResult unitTestResult)
        {
            unitTestResult.Start();

            FixedSizedList<int> list = new FixedSizedList<int>(3);
            list.Add(0);
            list.Add(1);
            list.Add(2);
            // Add removes index 0 before appending 3, so the list holds 1, 2, 3 and never grows
            // past three items.
            list.Add(3);

            string str = string.Empty;
            for (int i = 0; i < list.Count; ++i)
            {
                if (string.IsNullOrEmpty(str) == false)
                {
                    str += ", ";
                }
                str += list[i];
            }

            if ((list.Count == 3) && (list[0] == 1) && (list[1] == 2) && (list[2] == 3))
            {
                unitTestResult.Success(string.Format("Count={0} Content={1}", list.Count, str));
            }
            else
            {
                unitTestResult.Fail(string.Format("Count={0} Content={1}", list.Count, str));
            }
        }
    }
}
