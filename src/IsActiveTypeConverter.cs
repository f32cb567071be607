using System.ComponentModel;

namespace JpegProp
{
    /// <summary>
    /// Shows isActive as "Включен" or "Отключен" in the PropertyGrid. Both methods must use the
    /// same two strings.
    /// </summary>
    class IsActiveTypeConverter : BooleanConverter
    {
        // Состояние: true - включено. false - отключено.
        // Повторяет свойства StockProperty.


        //Преобразование значения в формат для PropertyGrid.
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destType)
        {
            // Добавляем контроль типа значения value
            bool b = (bool)value;

            // The cast above throws for a value that is not bool.
            if (!value.Equals(true))
                return "Отключен";

            return "Включен";
        }
        // преобразование значения из PropertyGrid в bool формат для свойства.
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            
            // Анализируем значение и возвращаем соответствующее ему
            // значение типа bool:
            string val = (string)value;
            // Any text other than exactly "Включен" becomes false.
            if (val == "Включен")
                return true;
            else return false;
           
        }
    }
}
