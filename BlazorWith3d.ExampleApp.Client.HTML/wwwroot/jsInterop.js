// Script side of BlocksOnGridHTMLComponent.

// The rectangle reaches .NET as a RectangleF (x, y, width and height).
export function getBoundingClientRect(element) {
    return element.getBoundingClientRect();
}
