// Stand-in for the mshtml interop assembly (Internet Explorer's document interfaces), with only
// the members the program uses, so that it compiles. Mono's WebBrowser loads no document, so no
// object implements them here.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        object body { get; }
        IHTMLSelectionObject selection { get; }
    }

    public interface IHTMLDocument3
    {
        IHTMLElement getElementById(string v);
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string text { get; set; }
    }

    public interface IHTMLBodyElement
    {
        string scroll { get; set; }
    }

    public interface IHTMLElement
    {
        string innerText { get; set; }
    }
}
