/*
 * Avalonia user control code-behind whose constructor just loads the layout declared in its paired
 * markup.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Zenterel.App.Ui.Views.FilterEditors.Groups.Audio
{
    public partial class Id3v2FieldSetterFilterEditorView : UserControl
    {
        public Id3v2FieldSetterFilterEditorView()
        {
            InitializeComponent();
        }
    }
}
