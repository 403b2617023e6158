using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Evtador.Controls.Sort
{
    /// <summary>
    /// 实现Adorner支持包含子元素
    /// </summary>
    public class UIElementAdorner : Adorner
    {
        /// <summary>
        /// Child The adorner.
        /// </summary>
        private UIElement child;

        /// <summary>
        /// UIElementAdorner 的新实例
        /// </summary>
        public UIElementAdorner(UIElement element, UIElement child)
            : base(element)
        {
            // The child is registered as both a logical and a visual child, so it inherits
            // properties and resources from the adorner and is rendered and hit-tested.
            this.child = child;
            this.AddLogicalChild(child);
            this.AddVisualChild(child);
        }

        /// <summary>
        /// Measures the children of a System.Windows.Controls.Decorator.
        /// </summary>
        /// <returns>
        /// 返回参数
        /// </returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The child gets the given constraint, but the adorner reports the adorned element's
            // size, so it covers the header exactly.
            this.child.Measure(constraint);
            return this.AdornedElement.RenderSize;
        }

        /// <summary>
        /// 排列子子对象的Adorner
        /// </summary>
        /// <param name="finalSize">
        /// 对象应该用于确定用于排列元素的最终尺寸。
        /// </param>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The child is arranged over the whole adorner area and positions its own content
            // within it.
            this.child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// 返回子视觉和那/或附加的视觉编号
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // There is always exactly one visual child, so GetVisualChild ignores the index.
                return 1;
            }
        }

        /// <summary>
        /// 改写GetVisualChild方法来控制子视觉对象。
        /// </summary>
        /// <param name="index">整数索引的子在System.Collections.ArrayList的母视觉。</param>
        /// <returns>子元素。</returns>
        protected override Visual GetVisualChild(int index)
        {
            return this.child;
        }

        /// <summary>
        /// 获取支持任何自定义逻辑子元素的基本元素类的枚举数
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                ArrayList list = new ArrayList { this.child };
                return list.GetEnumerator();
            }
        }

        /// <summary>
        /// 得到子元素
        /// </summary>
        public UIElement Child
        {
            get
            {
                return this.child;
            }
        }
    }
}
