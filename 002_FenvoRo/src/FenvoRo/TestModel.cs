/*
 * A plain model of an age, a name and a Studienr value, each a property over a backing field; the
 * two strings start as empty strings rather than null.
 */
using System.Web;

namespace FenvoRo
{
    public class TestModel
    {
        private int _age;
        private string _name = "";
        private string _studienr = "";

        public int Age
        {
            get => _age;
            set => _age = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public string Studienr
        {
            get => _studienr;
            set => _studienr = value;
        }
    }
}
