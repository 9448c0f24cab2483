using UnityEngine;

namespace ChartUtil
{
    /// <summary>
    /// 混合图方式
    /// </summary>
    public enum MixMethod
    {
        /// <summary>
        /// 正常显示
        /// </summary>
        None,
        /// <summary>
        /// 部分柱状图显示为折线图
        /// </summary>
        BarToLine,
        /// <summary>
        /// 部分折线图显示为柱状图
        /// </summary>
        LineToBar
    }

    /// <summary>
    /// 柱状图堆积方式
    /// </summary>
    public enum ColumnStacking
    {
        /// <summary>
        /// 不堆积，多柱状图之间的相对排列
        /// </summary>
        None,
        /// <summary>
        /// 正常显示
        /// </summary>
        Normal,
        /// <summary>
        /// 百分比形式显示的柱图
        /// </summary>
        Percent,
    }
}
