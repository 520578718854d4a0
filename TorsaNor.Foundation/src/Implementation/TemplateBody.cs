/*
 * Minimal template body that carries only its template ID, with no default value.
 */
namespace TorsaNor.Foundation.Implementation
{
    public class TemplateBody : ITemplateBody
    {
        public string TemplateID { get; set; }
    }
}
