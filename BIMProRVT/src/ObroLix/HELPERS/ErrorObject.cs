/*
 * Holds one error record as four string properties: the object's type, name and ID, and the error
 * message. Each property is backed by its own private field, which stays null until it is
 * assigned. The nested Node class wraps a single value of the type parameter and stores it through
 * its Data property.
 */
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS
{
    class ErrorObject<T>
    {
        //Inner class
        private class Node
        {
            //Private members
            T _data;

            //Interface
            public Node(T t)
            {
                this.Data = t;
            }
            public T Data { get => _data; set => _data = value; }

        }
        //Private members
        private string _objType;
        private string _objName;
        private string _errorMsg;
        private string _objID;

        //Interface
        public string ObjectType { get => _objType; set => _objType = value; }
        public string ObjectName { get => _objName; set => _objName = value; }
        public string Error { get => _errorMsg; set => _errorMsg = value; }
        public string ObjectID { get => _objID; set => _objID = value; }
        public ErrorObject()
        {


        }
    }
}
