using System;
using System.Linq;
using System.Windows;

namespace DD
{
    public class RhombPackerConstraint
    {
        // Фактор площади, занимаемый определенным объемом
        public const double MagicMult = 2.3;
        private double width, height;
        private double adjustedArea;

        public RhombPackerConstraint()
        {
            TotalSpace = 0;
            MinSize = 40;
            width = height = 100;
            // With the 100 by 100 default, adjustedArea starts at 10000.
            UpdateArea();
        }

        /// <summary>
        /// Сколько условных еденици нужно упаковать
        /// </summary>
        public ulong TotalSpace { get; set; }
        /// <summary>
        /// Минимальный размер
        /// </summary>
        public double MinSize { get; set; }

        /// <summary>
        /// Ширина области упаковки
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                width = value;
                // The area is recomputed on every size change so that later length calculations
                // use the current bounds.
                UpdateArea();
            }
        }
        /// <summary>
        /// Высота области упаковки
        /// </summary>
        public double Height
        {
            get { return height; }
            set
            {
                height = value;
                UpdateArea();
            }
        }

        private void UpdateArea()
        {
            // Only the square of the shorter side counts. A 100 by 200 area gives 10000, not
            // 20000.
            var s = Math.Min(height, width);
            adjustedArea = s * s;
        }

        /// <summary>
        /// Получить длину стороны квадрата площадью равный space
        /// </summary>
        /// <param name="space"></param>
        /// <returns>длина или 0</returns>
        public double getLengthForSquare(ulong space)
        {
            return Math.Sqrt(GetAreaForSpace(space));
        }
        /// <summary>
        /// Получить длину стороны квадрата площадью равный space или минимальный размер 
        /// </summary>
        /// <param name="space"></param>
        /// <returns>длина или минимальный размер</returns>
        public double ceilLengthForSquare(ulong space)
        {
            // This never returns less than MinSize, even when space is 0.
            return Math.Max(getLengthForSquare(space), MinSize);
        }

        /// <summary>
        /// Получить длину стороны известной стороны прямоугольника площадью равный space 
        /// </summary>
        /// <param name="space">объем</param>
        /// <param name="breadth">вторая сторона известная</param>
        /// <returns>длина или ноль</returns>
        public double getLengthForRect(ulong space, double breadth)
        {
            return GetAreaForSpace(space) / breadth;
        }
        /// <summary>
        /// Получить длину стороны известной стороны прямоугольника площадью равный space 
        /// </summary>
        /// <param name="space">объем</param>
        /// <param name="breadth">вторая сторона известная</param>
        /// <returns>длина, ноль или минимальный размер</returns>
        public double ceilLengthForRect(ulong space, double breadth)
        {
            var second = getLengthForRect(space, breadth);
            if (second >= MinSize)
            {
                // A tile is rejected with 0 when breadth is more than 2.72 times the computed
                // side. For example, breadth 120 and side 40 give 3.0.
                if (breadth / second <= 2.72)
                {
                    return second;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // An undersized side becomes MinSize only when breadth is exactly MinSize.
                if (breadth == MinSize)
                {
                    return MinSize;
                }
                else
                {
                    return 0;
                }
            }
        }

        private double GetAreaForSpace(ulong space)
        {
            if (space == 0)
            {
                return 0;
            }

            // The area grows in proportion to space's share of TotalSpace, scaled down by
            // MagicMult. With adjustedArea 10000, TotalSpace 10 and space 5, the area is 50000 /
            // 23, about 2174.
            var totalSpaceMult = TotalSpace*MagicMult;
            return adjustedArea*space/totalSpaceMult;
        }
    }

    public class RhombPackerShape
    {
        public RhombTile oTile;

        public RhombPackerShape()
        {
        }
    }
}
