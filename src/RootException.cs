/*
 * Exception type that carries a source tag in Exception.Source, an optional message, an optional
 * error number and an optional function name. Each constructor sets Source, then stores only the
 * extra values it is given, so ErrNumber stays 0 when none is passed.
 */
using System;

//功能：處理錯誤函式客製化的錯誤訊息
namespace Root
{
    public class RootException : Exception
    {
        /// <summary>
        /// Set only by the constructors that take ErrNumber, and exposed read-only through the
        /// property below.
        /// </summary>
        private int _ErrNumber;
        public int ErrNumber
        {
            get { return _ErrNumber; }
        }
        //宣告來源的錯誤函式
        private string _ErrFunc = "";
        //Constructor
        //當出現問題導致程式不再繼續時用
        public RootException(string Source)
        {
            // Assigning Source replaces the value the base class would otherwise work out from
            // where the exception was thrown.
            base.Source = Source;
        }

        public RootException(string Source, int ErrNumber)
        {
            base.Source = Source;
            _ErrNumber = ErrNumber;
        }

        //當使用作者客製錯誤訊息時用
        //當出現問題導致程式不再繼續時用
        public RootException(string Source, string Message)
            : base(Message)
        {
            base.Source = Source;
        }

        public RootException(string Source, string Message, int ErrNumber)
            : base(Message)
        {
            base.Source = Source;
            _ErrNumber = ErrNumber;
        }


        //當使用客製錯誤訊息及出錯的函式二項訊息時
        public RootException(string Source, string Message, string ErrFunction)
            : base(Message)
        {
            base.Source = Source;
            _ErrFunc = ErrFunction;
        }

        public RootException(string Source, string Message,
            string ErrFunction, int ErrNumber)
            : base(Message)
        {
            base.Source = Source;
            _ErrFunc = ErrFunction;
            _ErrNumber = ErrNumber;
        }
    }
}
