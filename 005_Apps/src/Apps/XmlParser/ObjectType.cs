/*
 * Two enumerations name kinds of result objects: the first gives each kind a display name through
 * Display attributes, and the second lists shape kinds.
 */
using System.ComponentModel.DataAnnotations;

namespace Apps.XmlParser
{
    public enum ObjectTypeEnum
    {
        
        [Display(Name = "OutputImage")]
        image = 0,
        [Display(Name = "Circle")]
        circle =1,
        [Display(Name = "Point")]
        point = 2,
        [Display(Name = "Lang_PointSet")]
        micropoint = 3,
        [Display(Name = "Rect")]
        rect = 4,
        [Display(Name = "直线")]
        line =5,
        [Display(Name = "轮廓点")]
        outlinepoint = 6,
        [Display(Name = "文本")]
        text = 7,
        [Display(Name = "angle")]
        LineAngle = 8,
        [Display(Name = "coordinate")]
        coordinate = 9,
        [Display(Name = "Seg_image")]
        pixelinfoimage = 10,
        [Display(Name = "polygon")]
        polygon=11,
        [Display(Name = "annularsector")]
        annularsector = 12,
        [Display(Name = "Ellipse")]
        ellipse = 13,
    }
    /// <summary>
    /// The numbers here differ from ObjectTypeEnum (rect is 0 here but 4 there), so converting
    /// between the two must go by name, not by integer value; image and pixelinfoimage have no
    /// match here.
    /// </summary>
    public enum ObjectShapeTypeEnum
    {
        rect = 0,
        point,
        outlinepoint,
        outline,
        text,
        line,
        circle,
        coordinate,
        path,
        simplerect,
        micropoint,
        LineAngle,
        polygon,
        annularsector,
        ellipse
    }
}
