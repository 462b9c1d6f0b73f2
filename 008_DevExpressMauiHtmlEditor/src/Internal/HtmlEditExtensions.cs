using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.HtmlEditor.Internal {
    static class HtmlEditExtensions {
        public static bool CanExecute(this ICommand command) {
            return command.CanExecute(null);
        }

        /// <summary>
        /// Lets a grid's children be listed with their cells: Children = { { view, column, row } }.
        /// </summary>
        public static void Add(this IList<IView> children, IView view, int column, int row) {
            Grid.SetColumn((BindableObject)view, column);
            Grid.SetRow((BindableObject)view, row);
            children.Add(view);
        }
    }
}
