using System;

namespace JalraNix.Utilities
{
    public static class NumberUtils
    {
        /**
         * Check if a number is even or not
         * @param int num: the number to be checked
         * @return Boolean: the result. True for even number and False for odd number
         */
        public static Boolean IsEven(int num)
        {
            // An odd negative number leaves remainder -1, so negatives are classed correctly.
            return num % 2 == 0;
        }

        /**
         * Convert integer to boolean
         * @param Int value: value to be converted
         * @return Boolean: the converted value
         */
        public static Boolean IntToBool(int value)
        {
            return value != 0 ? true : false;
        }

        /**
         * Convert boolean to integer
         * @param Boolean value: value to be converted
         * @return Int: the converted value
         */
        public static int BoolToInt(Boolean value)
        {
            return value ? 1 : 0;
        }

        /**
         * Convert a hex byte array to string
         * @param byte[] hexBytes: hex byte array to be converted
         * @return String: the converted value
         */
        public static string ByteArrayToHexString(byte[] hexBytes)
        {
            // BitConverter yields uppercase pairs joined by dashes, such as "0A-FF", which become
            // "0AFF".
            string byteStr = BitConverter.ToString(hexBytes);
            return byteStr.Replace("-", string.Empty);
        }

        /**
         * Convert a hex string to byte array
         * @param string hexString: hex string to be converted
         * @return Array: byte array of converted value
         */
        public static Byte[] HexStringToByteArray(string hexString)
        {
            // The length must be even: an odd length makes the last Substring(i, 2) throw. A pair
            // that is not base-16 throws FormatException.
            int numOfChars = hexString.Length;
            byte[] bytes = new byte[numOfChars / 2];

            for (int i = 0; i < numOfChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);

            return bytes;
        }

        /**
         * Convert a Java byte value to csharp byte value
         * @param byte value: byte value to be converted
         * @return int: converted value
         */
        public static int JavaBytesToCsharp(byte value)
        {
            // Reads the unsigned byte as a signed two's-complement value, as Java stores bytes:
            // 200 gives -56 and 127 stays 127.
            return (value > 127) ? value - 256 : value;
        }

        /// <summary>
        /// Determines whether two Single instances are nearly equal
        /// </summary>
        /// <param name="num1"> Single precision floating point number 1 to compare</param>
        /// <param name="num2"> Single precision floating point number 2 to compare</param>
        /// <returns> true if num1 and num2 are equal within an absolute magnitude 1E-05; otherwise, false.</returns>
        public static Boolean IsNearlyEqual(float num1, float num2)
        {
            // The tolerance is absolute, not scaled to the operands. From 128 upward, neighbouring
            // float values differ by more than 1E-05, so only exact equality passes there. NaN is
            // never nearly equal to anything.
            return System.Math.Abs(num1 - num2) < 1E-05;
        }
        /// <summary>
        /// Determines if (one) floating point number is less than or nearly equal to another
        /// </summary>
        public static Boolean IsLessThanOrNearlyEqual(float num1, float num2)
        {
            // A num1 above num2 by less than 1E-05 still counts as less-or-equal.
            return num1 < num2 || IsNearlyEqual(num1, num2);
        }
        /// <summary>
        /// Determines if (one) floating point number is greater than or nearly equal to another
        /// </summary>
        public static Boolean IsGreaterThanOrNearlyEqual(float num1, float num2)
        {
            return num1 > num2 || IsNearlyEqual(num1, num2);
        }
        /// <summary>
        /// Determines whether two floating point instances are nearly equal.
        /// </summary>
        /// <param name="num1"> First double-precision floating point number to compare.</param>
        /// <param name="num2"> Second double-precision floating point number to compare.</param>
        /// <returns>true if num1 and num2 are equal within an absolute magnitude 1E-05; otherwise, false.</returns>
        public static Boolean IsNearlyEqual(double num1, double num2)
        {
            return System.Math.Abs(num1 - num2) < 1E-05;
        }
        /// <summary>
        /// Determines if (one) floating point number is less than or nearly equal to another
        /// </summary>
        public static Boolean IsLessThanOrNearlyEqual(double num1, double num2)
        {
            return num1 < num2 || IsNearlyEqual(num1, num2);
        }
        /// <summary>
        /// Determines if (one) floating point number is greater than or nearly equal to another
        /// </summary>
        public static Boolean IsGreaterThanOrNearlyEqual(double num1, double num2)
        {
            return num1 > num2 || IsNearlyEqual(num1, num2);
        }
    }
}
