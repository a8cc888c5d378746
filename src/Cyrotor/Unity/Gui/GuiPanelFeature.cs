/*
 * A GuiPanel part that is filled from a content string and a context object and configured from
 * XML description elements. Show expects at least two parameters: the first becomes content when
 * it is a string (otherwise null), and the second becomes context. Hide clears both before hiding.
 */
namespace Cyrotor.Unity.Gui
{
    using Cyrotor.Unity;
    using Cyrotor.Unity.Framework;
    using System.Xml;

    public class GuiPanelFeature : GuiPanel
    {
        protected string content;
        protected object context;

        protected override void Awake()
        {
            base.Awake();
            if (this.AgeTransform != null)
            {
                // GuiPanel sets StartNewMesh to true, while features keep it false.
                this.AgeTransform.StartNewMesh = false;
            }
        }

        protected virtual void DeserializeFeatureDescription(XmlElement featureDescription)
        {
        }

        public override void Hide(bool instant = false)
        {
            this.content = null;
            this.context = null;
            base.Hide(instant);
        }

        public override void Show(params object[] parameters)
        {
            // content and context are replaced even when base.Show then does nothing because the
            // panel is already visible.
            this.content = parameters[0] as string;
            this.context = parameters[1];
            base.Show(parameters);
        }

        internal void SetFeatureDescription(GuiPanelFeatureDescription panelFeatureDescription)
        {
            // Each element of Data is passed in order to DeserializeFeatureDescription, which does
            // nothing unless overridden; a null description or null Data is ignored.
            if ((panelFeatureDescription != null) && (panelFeatureDescription.Data != null))
            {
                for (int i = 0; i < panelFeatureDescription.Data.Length; i++)
                {
                    this.DeserializeFeatureDescription(panelFeatureDescription.Data[i]);
                }
            }
        }

        public float Priority { get; set; }

        public virtual StaticString InternalName { get; protected set; }
    }
}
