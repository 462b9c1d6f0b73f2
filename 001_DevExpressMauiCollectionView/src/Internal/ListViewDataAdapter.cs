/*
 * Index-based view of the data for the list: item count, item and info by visible index, whether
 * an index is a data row or a group header, and group node position lookups.
 */
using Microsoft.Maui;
using DevExpress.Maui.Data;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.CollectionView.Internal {
    public enum DataItemType { DataItem, GroupItem }
    public interface IListViewDataAdapter {
        int ItemCount { get; }
        object GetItemByVisibleIndex(int index);
        object GetInfo(int index);
        DataItemType GetItemType(int index);
        int CalculateNodePosition(int itemVisibleIndex);
        int GetStartVisibleIndexInNodeByItem(int itemVisibleIndex);
        int GetEndVisibleIndexInNodeByItem(int itemVisibleIndex);
        int GetStartVisibleIndexInNode(int nodePosition);
    }
}
