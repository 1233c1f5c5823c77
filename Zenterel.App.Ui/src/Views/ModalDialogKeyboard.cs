using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Zenterel.App.Ui.Views;

/// <summary>Keyboard of modal dialogs: Escape closes the dialog when no Cancel button took it.</summary>
public static class ModalDialogKeyboard
{
  public static void Attach(Window dialog) =>
    dialog.AddHandler(InputElement.KeyDownEvent, (_, e) =>
    {
      if (e.Key != Key.Escape || e.Handled || e.KeyModifiers != KeyModifiers.None)
        return;
      e.Handled = true;
      dialog.Close();
    }, RoutingStrategies.Bubble);
}
