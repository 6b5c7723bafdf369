/*
 * Checks the products tab: the texture in widget 1 of each row is named after its product, and
 * Logos collects these names in list order. Picking a program narrows the rows, and the choice
 * survives Engine.Reset. Pressing a row opens the manual link for that product.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SupportedProductsTests : EngineTest
{
    static ProductSupportedWindow Open()
    {
        var main = StartLauncher();
        main.homeWindow.ProductSupportedButton.OnClick();
        return (ProductSupportedWindow) Tab(main, 2);
    }

    static string[] Logos(ProductSupportedWindow window)
    {
        return window.swList.items.Select(r => ((UITexture) ((UIListItem3) r).GetRowWidget(1)).mainTexture.name).ToArray();
    }

    [Fact]
    public void ChoosingAProgramListsItsProductsWithLogosAndLinks()
    {
        var window = Open();
        Assert.Equal(new[] { "Starter Kit", "Humanoid Kit", "Servo X" }, Logos(window));

        window.productButton.GetComponent<UIPopupList>().selection = "Servo Wizard\r";
        Assert.Equal(new[] { "Servo X", "Servo Y" }, Logos(window));
        // Changing the selection alone opens no link.
        Assert.DoesNotContain("OpenURL", Log);

        Engine.Reset();
        window = Open();
        Assert.Equal(new[] { "Servo X", "Servo Y" }, Logos(window));
        ((UIListItem3) window.swList.items[1]).OnPress(true);
        Assert.Contains("OpenURL: http://manual.vendor.example/servo-y", Log);
    }
}
