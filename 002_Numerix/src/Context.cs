/*
 * Keeps the state an evaluation reads: variable values in a dictionary keyed by lower-cased names,
 * and functions held in a Teacher registry created with the context. Variable names are
 * lower-cased on every get, set, clear and existence check, so any casing reaches the same entry.
 * Function names are passed to the Teacher as given.
 */
using System;
using System.Collections.Generic;
using Numerix.Contexts;
using Numerix.Operations;

namespace Numerix
{
    public class Context
    {
        private Dictionary<string, object> vars = new Dictionary<string, object>();
        public Teacher Teacher { get; private set; } 

        public Context()
        {
            Teacher = new Teacher();
        }

        public AFunction GetFunction(string name)
        {
            if(!Teacher.ContainsKey(name))
                throw new ArgumentException("Can't find function: " + name );

            return Teacher[name].Function;
        }

        public object GetVar(string name)
        {
            name = name.ToLower();
            // A missing name throws VariableException instead of returning null, so call VarExist
            // first when the variable may be absent.
            if (!vars.ContainsKey(name))
                throw new VariableException("Can't find var: " + name);

            return vars[name];
        }

        public void AddFunction(string name, AFunction fn)
        {
            if (Teacher.ContainsKey(name))
                throw new ArgumentException("function: " + name + " already exist");

            // A duplicate key throws. The stored BaseName comes from fn.Name, which FuncExist also
            // matches.
            Teacher.Add(name, new FuncStruct { Function = fn, BaseName = fn.Name});
        }

        public void SetVar(string name, object value)
        {
            name = name.ToLower();
            vars[name] = value;
        }

        public void ClearVar(string name)
        {
            name = name.ToLower();
            if (vars.ContainsKey(name))
                vars.Remove(name);

        }

        public int VarsCount()
        {
            return vars.Count;
        }

        public bool FuncExist(string name)
        {
            if (Teacher.ContainsBaseName(name))
                return true;

            if (Teacher.ContainsKey(name))
                return true;

            return false;
        }

        public bool VarExist(string name)
        {
            return vars.ContainsKey(name.ToLower());
        }

        public void ClearVars()
        {
            vars.Clear();
        }
    }
}
