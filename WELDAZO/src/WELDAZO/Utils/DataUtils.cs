using System;
using UnityEngine;

namespace WELDAZO.Utils
{
    /// <summary>
    /// Вспомогательные методы для работы с данными.
    /// </summary>
    public static class DataUtils
    {
        /// <summary>
        /// Получить Range из строки, которая попробует передать одиночны int,
        /// либо чуть более сложную строку с разделителем.
        /// </summary>
        public static bool TryGetRangeFromString(string input, out Range range, char separator = '-')
        {
            // The single number is tried first. With the default '-' separator, "-5" parses here
            // as the range (-5, -5).
            var number = input.Trim();
            
            int num;
            if (int.TryParse(number, out num))
            {
                range = new Range(num, num);
                return true;
            }

            // Split runs on the untrimmed input, and int.TryParse tolerates surrounding spaces.
            // Only the first two parts are read, so "3-7" gives (3, 7) and "1-2-3" gives (1, 2).
            var values = input.Split(separator);

            int min;
            int max;
            if (values.Length >= 2 && int.TryParse(values[0], out min) && int.TryParse(values[1], out max))
            {
                range = new Range(min, max);
                return true;
            }

            range = new Range(0, 0);
            return false;
        }

        /// <summary>
        /// Получить Range из строки, которая попробует передать одиночны int,
        /// либо чуть более сложную строку с разделителем.
        /// </summary>
        public static Range GetRangeFromString(string input, char separator = '-')
        {
            Range range;
            if (TryGetRangeFromString(input, out range, separator))
            {
                return range;
            }

            throw new FormatException(string.Format("String \"{0}\" is not convertible to range.", input));
        }

        /// <summary>
        /// Получить массив объектов из строки.
        /// </summary>
        /// <typeparam name="T">Тип объекта в массиве.</typeparam>
        /// <param name="input">Входящая строка.</param>
        /// <param name="converter">Метод получения объекта типа Т из строки.</param>
        /// <param name="separator">Разделитель объектов в строке.</param>
        /// <returns>Массив объектов.</returns>
        public static T[] GetArrayFromString<T>(string input, Converter<string, T> converter, char separator = ',')
        {
            T[] result;
            if (TryGetArrayFromString(input, out result, converter, separator))
            {
                return result;
            }

            throw new FormatException(string.Format("String isn't convertible to {0}: \"{1}", typeof (T), input));
        }

        /// <summary>
        /// Безопасно получить массив объектов из строки.
        /// Не вызывает ошибку при неудачной конвертации.
        /// </summary>
        /// <typeparam name="T">Тип объекта в массиве.</typeparam>
        /// <param name="input">Входящая строка.</param>
        /// <param name="array">Массив объектов.</param>
        /// <param name="converter">Метод получения объекта типа Т из строки.</param>
        /// <param name="separator">Разделитель объектов в строке.</param>
        /// <returns>true - конвертация успешна, false - конвертация не успешна.</returns>
        public static bool TryGetArrayFromString<T>(string input, out T[] array, Converter<string, T> converter,
                                                    char separator = ',')
        {
            // An empty input still yields one empty part, so the converter is called with "". Any
            // exception from the converter makes the whole call fail.
            var objects = input.Split(separator);

            try
            {
                array = Array.ConvertAll(objects, converter);
                return true;
            }
            catch (Exception)
            {
                // On failure the out array is empty, never partially converted.
                array = new T[0];
                return false;
            }
        }

        /// <summary>
        /// Представить двухмерный массив в строковом исполнении.
        /// </summary>
        /// <typeparam name="T">Тип значений в массиве.</typeparam>
        /// <param name="array">Массив для печати.</param>
        /// <param name="specificToStringConverter">Метод для печати значения.</param>
        public static string TwoDimensionalArrayToString<T>(T[][] array, Func<T, string> specificToStringConverter = null)
        {
            var result = string.Empty;

            // The outer loop walks the inner index, so each printed line holds array[i][j] for all
            // i and the output is transposed relative to the jagged layout. Every inner array
            // needs at least array[0].Length items.
            for (var j = 0; j < array[0].Length; j++)
            {
                for (var i = 0; i < array.Length; i++)
                {
                    if (specificToStringConverter != null)
                    {
                        result += specificToStringConverter(array[i][j]);
                    }
                    else
                    {
                        result += array[i][j];
                    }

                    // Every value, including the last on a line, is followed by a space.
                    result += " ";
                }
                result += "\n";
            }

            return result;
        }

        /// <summary>
        /// Перевернуть двухмерный массив. Столбцы становятся строками, строки становятся столбцами.
        /// </summary>
        /// <typeparam name="T">Тип значения в массиве.</typeparam>
        /// <param name="array">Массив для транспонирования.</param>
        /// <returns>Новый массив.</returns>
        public static T[][] TransposeTwoDimensionalArray<T>(T[][] array)
        {
            // Rows are assumed to have array[0]'s length. A 2×3 input gives a 3×2 result with
            // result[i][j] = array[j][i].
            var columns = array[0].Length;
            var rows = array.Length;
            
            var result = new T[columns][];

            for (var i = 0; i < columns; i++)
            {
                result[i] = new T[rows];

                for (var j = 0; j < rows; j++)
                {
                    result[i][j] = array[j][i];
                }
            }

            return result;
        }

        /// <summary>
        /// Установить знак числа.
        /// </summary>
        /// <param name="value">Число.</param>
        /// <param name="positive">Требуемый знак.</param>
        /// <returns>Число со знаком.</returns>
        public static float SetSign(this float value, bool positive)
        {
            float result; 
     
            // Zero counts as non-negative, so SetSign(0, false) gives -0f. SetSign(3, false) is -3
            // and SetSign(-3, true) is 3.
            if (positive && value < 0)
            {
                result = -value;
            }
            else if (!positive && value >= 0)
            {
                result = -value;
            }
            else
            {
                result = value;
            }
            
            return result;
        }

        /// <summary>
        /// Получить имя колонки для таблицы, которое может быть использовано в редакторах:
        /// Google Docs и Excel.
        /// </summary>
        /// <param name="сolumnIndex">Индекс колонки.</param>
        /// <returns>Строка для колонки.</returns>
        public static string ToExcelColumnName(int сolumnIndex)
        {
            // Indices are zero-based: 0 is "A", 25 is "Z" and 26 is "AA". Negative indices also
            // yield "A".
            if (сolumnIndex <= 0)
            {
                return "A";
            }

            var result = string.Empty;
            var index = сolumnIndex;

            while (true) {
                int offset = index % 26;
                var character = (char)(65 + offset);
                result = character + result;

                if (index < 26) {
                    break;
                }

                // Subtracting one makes this bijective base 26 with no zero digit. For 27, the
                // first digit is 'B', then index 0 gives 'A', so the result is "AB".
                index = index / 26 - 1;
            }

            return result;
        }      
    }
}
