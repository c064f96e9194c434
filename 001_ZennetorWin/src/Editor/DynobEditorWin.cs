/*
 * Form for picking an object placed in an XML scene document and editing it. Initialize loads the
 * document into the tree and hooks a SpaceNavigator to both this form and the track editor.
 * Selecting a tree node looks up the live object in DynobFactory's pool by the node's guid, tints
 * it, and lists its modifiers; the first modifier is passed to the track editor. The save buttons
 * write live data back into the XElements and then save the whole document to the file given to
 * Initialize.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Zennetor.Graphics;
using Zennetor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Linq;

namespace ZennetorWin.Editor
{
    public partial class DynobEditorWin : Form
    {
        private XDocument m_xmlFile;
        private Dynob m_selectedDynob;
        private XElement m_selectedDynobXml = null;
        /// <summary>
        /// Colour of the selected object before the highlight tint. It is put back when the
        /// selection changes or is cleared.
        /// </summary>
        private Vector3 m_originalColor;
        private SpaceNavigator m_spaceNavigator;
        private string m_filename;
        private int m_currentLevel;


        protected Matrix m_toRealWorldPosition;
        protected bool m_hasFocus = false;
        /// <summary>
        /// Kept out of designer-generated code. The value only comes from OnActivated and
        /// OnDeactivate.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasFocus { get { return m_hasFocus; } set { m_hasFocus = value; } }

        public DynobEditorWin()
        {
            InitializeComponent();
        }

        public void Initialize(XDocument xmlFile, string filename)
        {
            m_xmlFile = xmlFile;
            m_filename = filename;
            FillDynobListView();
            m_spaceNavigator = new SpaceNavigator();
            // Both handlers receive every transform. The form's own handler does nothing while a
            // key is selected, so the device moves the object only when no key is selected.
            m_spaceNavigator.TransformEvent += new SpaceNavigator.TransformEventHandler(SpaceNavigatorTransform);
            m_spaceNavigator.TransformEvent += new SpaceNavigator.TransformEventHandler(trackEditorControl1.SpaceNavigatorTransform);
        }

        protected override void OnActivated(EventArgs e)
        {
            m_hasFocus = true;
            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            m_hasFocus = false;
            base.OnDeactivate(e);
        }

        private void SpaceNavigatorTransform(object sender, TransformEventArgs e)
        {
            // The translation is added to the live position and the rotation is pre-multiplied
            // onto the live rotation. Dead is then cleared on the object.
            if (trackEditorControl1.SelectedKey == null && m_selectedDynob != null)
            {
                Vector3Property position = (Vector3Property)m_selectedDynob.GetPropertyByName("position");
                position.Value = position.Value + e.position;

                QuaternionProperty rotation = (QuaternionProperty)m_selectedDynob.GetPropertyByName("rotation");
                rotation.Value = e.rotation * rotation.Value;

                m_selectedDynob.Dead = false;
            }
        }

        public void Update(float time)
        {
            trackEditorControl1.Update(time);
        }

        public void FillDynobListView()
        {
            m_currentLevel = ((IntProperty)GlobalProperties.Instance.GetPropertyByName("currentLevel")).Value;

            dynobTreeView.Nodes.Clear();
            foreach (XElement e in m_xmlFile.Descendants("Dynob"))
            {
                TreeNode node = new TreeNode(e.Attribute("name").Value);
                // The node's Name is the dynob name, so the Find call below can attach instances
                // to it.
                node.Name = node.Text;
                node.Tag = e;
                dynobTreeView.Nodes.Add(node);
            }


            // Only Instance elements whose levelId equals the current level are listed. A missing
            // levelId counts as -1.
            var instances = from e in m_xmlFile.Descendants("Instance")
                            where int.Parse((string)e.Attribute("levelId") ?? "-1") == m_currentLevel
                            select e;

            foreach (XElement instance in instances)
            {
                string dynobName = instance.Attribute("dynob").Value;
                // Find searches only the root nodes. An instance whose dynob has no root node is
                // skipped.
                TreeNode node = dynobTreeView.Nodes.Find(dynobName, false).FirstOrDefault();
                if (node != null)
                {
                    TreeNode instanceNode = new TreeNode(instance.Attribute("dynob").Value);
                    instanceNode.Tag = instance;
                    node.Nodes.Add(instanceNode);
                }
            }
        }

        private void dynobTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                m_toRealWorldPosition = ((MatrixProperty)(GlobalProperties.Instance.GetPropertyByName("toRealWorldPosition"))).Value;

                // Dynob nodes and instance nodes both carry an XElement in Tag. Both are resolved
                // the same way, through their guid attribute in the factory pool.
                m_selectedDynobXml = (XElement)e.Node.Tag;
                string guid = ((XElement)e.Node.Tag).Attribute("guid").Value;

                // Restore the previous selection's colour before m_originalColor is overwritten
                // below.
                if (m_selectedDynob != null)
                {
                    Vector3Property color = (Vector3Property)m_selectedDynob.GetPropertyByName("color");
                    if (color != null)
                    {
                        color.Value = m_originalColor;
                    }
                }

                m_selectedDynob = DynobFactory.Instance.Pool[guid];

                Vector3Property selectedColor = (Vector3Property)m_selectedDynob.GetPropertyByName("color");
                if (selectedColor != null)
                {
                    m_originalColor = selectedColor.Value;
                    // Highlight: a colour of (0.5, 0.5, 0.5) shows as (0.7, 0.7, 0.7) until the
                    // object is deselected.
                    selectedColor.Value += new Vector3(0.2f, 0.2f, 0.2f);
                }

                SelectDynob();
            }
            else
            {
                UnselectDynob();
            }
        }

        public void SelectDynob()
        {
            // Rebuilds the modifier list from the XML ModifierList. A missing list is replaced by
            // an empty element, so nothing is added. XML modifiers with no matching runtime
            // modifier are left out.
            modifierBox.Items.Clear();
            trackEditorControl1.ClearTracks();

            (m_selectedDynobXml.Element("ModifierList") ?? new XElement("null")).Elements().ForEach(
                delegate(XElement modifier) {
                    string name = modifier.Attribute("name").Value;
                    Zennetor.Modifier mod = m_selectedDynob.GetModifierByName(name);
                    if (mod != null)
                    {
                        modifierBox.Items.Add(new ModifierDesc(mod, modifier));
                    }
                }
                );

            // Selecting the first entry raises SelectedValueChanged, which registers that modifier
            // with the track editor.
            if (modifierBox.Items.Count > 0)
            {
                modifierBox.SelectedIndex = 0;
            }
        }

        public void UnselectDynob()
        {
            if (m_selectedDynob != null)
            {
                Vector3Property color = (Vector3Property)m_selectedDynob.GetPropertyByName("color");
                if (color != null)
                {
                    color.Value = m_originalColor;
                }
            }

            m_selectedDynob = null;
            m_selectedDynobXml = null;
            modifierBox.Items.Clear();
            modifierBox.Text = "";
            trackEditorControl1.ClearTracks();
        }

        private void modifierBox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (modifierBox.SelectedItem != null)
            {
                ModifierDesc modifierDesc = (ModifierDesc)modifierBox.SelectedItem;
                trackEditorControl1.RegisterModifier(modifierDesc);
            }
        }

        private void saveProperties_Click(object sender, EventArgs e)
        {
            if (m_selectedDynob != null)
            {
                Vector3Property position = (Vector3Property)m_selectedDynob.GetPropertyByName("position");
                QuaternionProperty rotation = (QuaternionProperty)m_selectedDynob.GetPropertyByName("rotation");

                // Only properties already present in PropertyList are updated. Each value is
                // stored as the property's ToString text.
                XElement propertyXML = m_selectedDynobXml.Element("PropertyList").Elements("Property").FirstOrDefault(el => el.Attribute("name").Value == "position");
                if (propertyXML != null)
                {
                    propertyXML.SetAttributeValue("value", position.ToString());
                }
                propertyXML = m_selectedDynobXml.Element("PropertyList").Elements("Property").FirstOrDefault(el => el.Attribute("name").Value == "rotation");
                if (propertyXML != null)
                {
                    propertyXML.SetAttributeValue("value", rotation.ToString());
                }
                // Saves the whole document, including any other changes made to it.
                m_xmlFile.Save(m_filename);
            }
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            FillDynobListView();
        }

        private void saveModifierButton_Click(object sender, EventArgs e)
        {
            // Called before Save so that any changes it makes to the document reach the file.
            trackEditorControl1.SaveModifier();
            m_xmlFile.Save(m_filename);
        }
    }
}
