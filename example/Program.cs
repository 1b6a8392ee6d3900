/*
 * Demo run against the in-process server. It sets up two zones, one account holding 500000, three
 * awards and two rooms, then signs that account in and opens the award exchange screen. It prints
 * the card tab, switches to the item tab and prints that, clicks the first item row and confirms
 * the dialog. Finally it prints the dialog text that remains after one more frame.
 */
using Stubs;
using Syrevia.Game;
using UnityEngine;

var server = Scene.Serve();
server.Zones = ["TienLen", "Phom"];
server.Accounts = [new Account("minh", "matkhau", "tk-minh", "1001", "minh@mail.vn", "0901234567", 500000)];
server.Awards = [new Award("PPC", "VT50", 50000, Scene.Picture), new Award("PPC", "VT100", 100000, Scene.Picture), new Award("OTHER", "TAINGHE", 350000, Scene.Picture)];
server.Rooms = [new TableRoom("TienLen", 1, ""), new TableRoom("Phom", 2, "123")];
Scene.SignIn(server.Accounts[0]);
var screen = Scene.Open();
Scene.Frame(screen);
Print("Thẻ cào", screen.panelTheCaoContent);
screen.ChangeTab_Click(2);
Scene.Frame(screen);
Print("Vật phẩm", screen.panelVatPhamContent);
var entry = Scene.Entries(screen.panelVatPhamContent)[0];
entry.button.onClick.Invoke();
var dialog = ModalPanel.Instance();
// The confirmation dialog is looked up after the click, because the row's button is what fills and
// shows the one ModalPanel in the scene.
Console.WriteLine($"Click {entry.commodityCode}: {dialog.title.text}: {dialog.message.text}");
dialog.okButton.onClick.Invoke();
Scene.Frame(screen);
Console.WriteLine("Server: " + dialog.message.text);

static void Print(string tab, Transform content)
{
    Console.WriteLine(tab + ":");
    foreach (var e in Scene.Entries(content))
        Console.WriteLine($"  {e.commodityCode}  {e.txtPrice.text}  icon {e.icon.sprite.rect.width}x{e.icon.sprite.rect.height}");
}
