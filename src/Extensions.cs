/*
 * Adds a lookup to the Syncfusion tree view that finds the node whose FiltersTemplate content has
 * a given Id, searching each root's subtree depth-first before moving to the next root.
 */
using System;
using Syncfusion.UI.Xaml.TreeView.Engine;
using Fenlato.DSO.DotNet.SystemFramework;
using Syncfusion.UI.Xaml.TreeView;

namespace DSOGen3
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the first match in pre-order across all roots, or null when nothing matches or
        /// the tree is empty.
        /// </summary>
        public static TreeViewNode FindByFilterTemplateID(this SfTreeView treeView, string id)
        {
            TreeViewNode selectedNode = null;
            if (treeView.Nodes.Count > 0)
            {
                foreach (TreeViewNode node in treeView.Nodes)
                {
                    selectedNode = findNode(node, id);
                    if (selectedNode != null)
                    {
                        break;
                    }
                }
            }

            return selectedNode;
        }

        /// <summary>
        /// Checks the node, then each child subtree in order. Every visited node's Content must be
        /// a FiltersTemplate with a non-null Id, or the cast yields null and the Id access throws.
        /// The comparison is ordinal and case-sensitive.
        /// </summary>
        private static TreeViewNode findNode(this TreeViewNode node, string id)
        {
            TreeViewNode selectedNode = null;
            if ((node.Content as FiltersTemplate).Id.Equals(id))
            {
                return node;
            }
            else
            {
                foreach (TreeViewNode childNode in node.ChildNodes)
                {
                    selectedNode = findNode(childNode, id);
                    if (selectedNode != null)
                    {
                        return selectedNode;
                    }
                }
            }
            return selectedNode;
        }
    }
}
