/*
 * Lists three template format versions, numbered 0 to 2 by default.
 */
namespace PELRIMEX.FPSDK.TI
{
	public enum TemplateFormat
	{
		TemplateFormat_v1,
		TemplateFormat_v2,
		TemplateFormat_v3
	}
}
