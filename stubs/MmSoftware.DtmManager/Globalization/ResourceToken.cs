// Stand-in for the dtmManager parameter framework: a text or the key of a translated text.
namespace MmSoftware.DtmManager.Globalization
{
    public class ResourceToken
    {
        private readonly string _text;

        public ResourceToken(string text)
        {
            _text = text;
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
