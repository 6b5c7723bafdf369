/*
 * Abstract sub-window that only holds references to a product list and its description image,
 * background and text viewer.
 */
using R301;

public abstract class ProductWindow : SubWindowBase
{
	public UIList3 productList;
	public UITexture descriptionImage;
	public UISprite descriptionImageBackground;
	public UITextViewer descriptionViewer;
}
