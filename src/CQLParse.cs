/*
 * Evaluates a condition string against the public instance fields of an object and returns true or
 * false. parse collapses each parenthesised group, innermost first, into the marker letter t or f.
 * parseSimple then folds and/or chains left to right into the same markers. parseOne reads one
 * comparison or marker, and calcOne compares the field value with the literal, using getType to
 * pick the field kind and getVal to convert the literal text. The methods share no state; each
 * rewrites its own local copy of the string.
 */
using System;
using System.Reflection;
using System.Globalization;

public class CQLParse
{
        public CQLParse(){

        }

        // 先处理括号
		public static bool parse(String cql ,Object obj) {
			String tmp = cql.Trim();
			// Each pass takes the text up to the first ')' and, within it, from the last '(' on,
			// which is a group holding no other group. For example, "a=1 and (b>2 or c='x')"
			// yields "(b>2 or c='x')", which is replaced by t or f, leaving "a=1 and t".
			while (tmp.Contains(")")) {
				String before = tmp.Substring(0, tmp.IndexOf(')') + 1);
				before = before.Substring(before.LastIndexOf('('));
				bool groupVal = parseSimple(before, obj);
				// IndexOf finds this group's own position, because an earlier copy of the same
				// text would need an earlier ')'.
				int indx = tmp.IndexOf(before);
				if (groupVal) {
					tmp = tmp.Substring(0, indx) + "t" + tmp.Substring(indx + before.Length);
				} else {
					tmp = tmp.Substring(0, indx) + "f" + tmp.Substring(indx + before.Length);
				}
			}
			return parseSimple(tmp, obj);
		}

	    // 再处理and与or
		public static bool parseSimple(String cql ,Object obj) {
			String tmp = cql.Trim();
			// Groups passed in by parse still carry their parentheses, so the first and last
			// characters are dropped.
			if (tmp.StartsWith("(")) {
				tmp = tmp.Substring(1, tmp.Length - 2).Trim();
			}
			while (true) {
				if (tmp.Contains(" or ") || tmp.Contains(" and ")) {
					int opStart = 0;
					int rightStart = 0;
					int rightEnd = tmp.Length;
					bool isOr = true;
					// The scan records the first " or " or " and ", then stops at the second one,
					// so right holds only the operand between them. There is no precedence: "a=1
					// or b=2 and c=3" first becomes "t and c=3" when a=1 holds, and then a single
					// marker.
					for (int i = 0; i < tmp.Length; i++) {
						if (tmp.Substring(i).StartsWith(" or ")) {
							if (opStart == 0) {
								opStart = i;
								rightStart = i + 4;
								isOr = true;
							} else {
								rightEnd = i;
								break;
							}
						}
						if (tmp.Substring(i).StartsWith(" and ")) {
							if (opStart == 0) {
								opStart = i;
								rightStart = i + 5;
								isOr = false;
							} else {
								rightEnd = i;
								break;
							}
						}
					}
					String pair = tmp.Substring(0, rightEnd);
					String left = tmp.Substring(0, opStart);
					String right = tmp.Substring(rightStart, rightEnd - rightStart);
					// Both operands are always evaluated, so an error in the right operand is
					// thrown even when the left one already decides the result.
					bool leftVal = parseOne(left, obj);
					bool rightVal = parseOne(right, obj);
					// pair always starts at index 0, so before is empty and the pair collapses
					// into one marker in front of the rest. The loop repeats until no operator is
					// left.
					int pairIndx = tmp.IndexOf(pair);
					String before = tmp.Substring(0, pairIndx);
					String after = tmp.Substring(pairIndx + pair.Length);
					if (isOr) {
						if (leftVal || rightVal) {
							tmp = before + "t" + after;
						} else {
							tmp = before + "f" + after;
						}
					} else if (leftVal && rightVal) {
						tmp = before + "t" + after;
					} else {
						tmp = before + "f" + after;
					}

				} else {
					break;
				}
			}
			// What remains is a single comparison or a t/f marker.
			return parseOne(tmp, obj);
		}

	    // 再处理运算符
		public static bool parseOne(String cql ,Object obj) {
		    String tmp = cql.Trim();
		    // These markers come from the earlier passes of parse and parseSimple.
		    if ("f".Equals(tmp)) {
			    return false;
		    }
		    if ("t".Equals(tmp)) {
			    return true;
		    }
		    // 运算符，0未知操作符，1!=，2>=，3<=，4=，5>，6<
		    int comp_type = 0;
		    int opIndx = 0;
		    int valIndx = 0;
		    // Two-character operators are tested before '=', '>' and '<', so "lv>=3" is not split
		    // at '='. Only the first matching operator kind is used.
		    if (tmp.IndexOf("!=") != -1) {
			    comp_type = 1;
			    opIndx = tmp.IndexOf("!=");
			    valIndx = opIndx + 2;
		    } else if (tmp.IndexOf(">=") != -1) {
			    comp_type = 2;
			    opIndx = tmp.IndexOf(">=");
			    valIndx = opIndx + 2;
		    } else if (tmp.IndexOf("<=") != -1) {
			    comp_type = 3;
			    opIndx = tmp.IndexOf("<=");
			    valIndx = opIndx + 2;
		    } else if (tmp.IndexOf("=") != -1) {
			    comp_type = 4;
			    opIndx = tmp.IndexOf("=");
			    valIndx = opIndx + 1;
		    } else if (tmp.IndexOf(">") != -1) {
			    comp_type = 5;
			    opIndx = tmp.IndexOf(">");
			    valIndx = opIndx + 1;
		    } else if (tmp.IndexOf("<") != -1) {
			    comp_type = 6;
			    opIndx = tmp.IndexOf("<");
			    valIndx = opIndx + 1;
		    } else {
			    // Text with no comparison operator, such as an empty string, throws.
			    throw new Exception("parse err");
		    }
		    String prop = tmp.Substring(0, opIndx).Trim();
		    String val = tmp.Substring(valIndx).Trim();
		    // A value that starts with a quote loses its first and last characters, so 'x' becomes
		    // x. Unquoted values are kept as they are.
		    if (val.StartsWith("'")) {
			    val = val.Substring(1, val.Length - 2);
		    }
		    FieldInfo field = null;
		    // Names are matched without regard to case, against public instance fields only;
		    // properties are not searched, and the first match wins.
		    FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
		    for (int i = 0; i < fields.Length; i++) {
			    if (fields[i].Name.ToLower().Equals(prop.ToLower())) {
				    field = fields[i];
				    break;
			    }
		    }
		    Object fieldVal = field.GetValue(obj);
		    return calcOne(comp_type, field.FieldType, fieldVal, val);
	    }

	    /// <summary>
	    /// type is the comp_type code from parseOne (1 !=, 2 &gt;=, 3 &lt;=, 4 =, 5 &gt;, 6 &lt;).
	    /// The unboxing casts need the boxed field value and the converted literal to have exactly
	    /// the field's type, which getVal provides. Strings support only != and =; any other
	    /// operator, or a code outside 1 to 6, falls through to the calc error.
	    /// </summary>
	    public static bool calcOne(int type,Type fieldType,object fieldValue,String value) {
		    if (getType(fieldType) == 1) {
			    int int_field_val = (int)fieldValue;
			    int int_value = (int)getVal(fieldType, value);
			    if (type == 1) {
				    return int_field_val != int_value;
			    } else if (type == 2) {
				    return int_field_val >= int_value;
			    } else if (type == 3) {
				    return int_field_val <= int_value;
			    } else if (type == 4) {
				    return int_field_val == int_value;
			    } else if (type == 5) {
				    return int_field_val > int_value;
			    } else if (type == 6) {
				    return int_field_val < int_value;
			    }
		    }

		    if (getType(fieldType) == 2) {
			    Int64 long_field_val = (Int64)fieldValue;
			    Int64 long_value = (Int64)getVal(fieldType, value);
			    if (type == 1) {
				    return long_field_val != long_value;
			    } else if (type == 2) {
				    return long_field_val >= long_value;
			    } else if (type == 3) {
				    return long_field_val <= long_value;
			    } else if (type == 4) {
				    return long_field_val == long_value;
			    } else if (type == 5) {
				    return long_field_val > long_value;
			    } else if (type == 6) {
				    return long_field_val < long_value;
			    }
		    }

		    if (getType(fieldType) == 3) {
			    String s_field_val = (String)fieldValue;
			    String s_value = (String)getVal(fieldType, value);
			    if (type == 1) {
				    return !String.Equals(s_field_val, s_value);
			    } else if (type == 4) {
				    return String.Equals(s_field_val, s_value);
			    }
		    }

		    if (getType(fieldType) == 4) {
			    Double double_field_val = (Double)fieldValue;
			    Double double_value = (Double)getVal(fieldType, value);
			    if (type == 1) {
				    return double_field_val != double_value;
			    } else if (type == 2) {
				    return double_field_val >= double_value;
			    } else if (type == 3) {
				    return double_field_val <= double_value;
			    } else if (type == 4) {
				    return double_field_val == double_value;
			    } else if (type == 5) {
				    return double_field_val > double_value;
			    } else if (type == 6) {
				    return double_field_val < double_value;
			    }
		    }

		    if (getType(fieldType) == 5) {
			    Single float_field_val = (Single)fieldValue;
			    Single float_value = (Single)getVal(fieldType, value);
			    if (type == 1) {
				    return float_field_val != float_value;
			    } else if (type == 2) {
				    return float_field_val >= float_value;
			    } else if (type == 3) {
				    return float_field_val <= float_value;
			    } else if (type == 4) {
				    return float_field_val == float_value;
			    } else if (type == 5) {
				    return float_field_val > float_value;
			    } else if (type == 6) {
				    return float_field_val < float_value;
			    }
		    }
		    throw new Exception("calc error");
	    }
	
	    /// <summary>
	    /// Maps the five supported field types to codes 1 to 5 by full name. Any other type, such
	    /// as bool, throws.
	    /// </summary>
	    public static int getType(Type type) {
		    if ("System.Int32".Equals(type.FullName)) {
			    return 1;
		    } else if ("System.Int64".Equals(type.FullName)) {
			    return 2;
		    } else if ("System.String".Equals(type.FullName)) {
			    return 3;
		    } else if ("System.Double".Equals(type.FullName)) {
			    return 4;
		    } else if ("System.Single".Equals(type.FullName)) {
			    return 5;
		    }
		    throw new Exception("getType error");
	    }
	
	    /// <summary>
	    /// Returns the literal boxed as the same type as the field, so that calcOne's casts
	    /// succeed. Empty or null numeric text gives zero, so "level=''" compares level with 0.
	    /// Double and Single use the invariant culture, so 1.5 needs a dot, while int and long
	    /// parse with the current culture. Text that does not parse throws FormatException.
	    /// </summary>
	    public static Object getVal(Type type, String val) {
		    if ("System.Int32".Equals(type.FullName)) {
			    if (val == null ||string.Empty.Equals(val)) {
				    return 0;
			    }
			    return int.Parse(val);
		    } else if ("System.Int64".Equals(type.FullName)) {
                if (val == null || string.Empty.Equals(val))
                {
				    return 0L;
			    }
			    return Int64.Parse(val);
		    } else if ("System.String".Equals(type.FullName)) {
            // A null string becomes the empty string, so String.Equals compares two non-null
            // values.
            if (val == null)
            {
				    return string.Empty;
			    }
			    return val;
		    } else if ("System.Double".Equals(type.FullName)) {
            if (val == null || string.Empty.Equals(val))
            {
				    return 0d;
			    }
			    return double.Parse(val, CultureInfo.InvariantCulture);
		    } else if ("System.Single".Equals(type.FullName)) {
            if (val == null || string.Empty.Equals(val))
            {
				    return 0f;
			    }
			    return Single.Parse(val, CultureInfo.InvariantCulture);
		    }
		    throw new Exception("getVal error");
	    }
}
