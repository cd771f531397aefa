/*
 * Formats a DICOM person-name attribute value as display text. format resolves its first argument
 * to a dataset and attribute and checks that the attribute has value representation PN. It then
 * reads the first string value and passes it to formatPersonName with a fixed family-then-given
 * pattern. formatPersonName splits the name's first component group into up to five ^-separated
 * parts and substitutes them for tokens in the pattern through replaceComponent. It then trims
 * separator characters left at either end. A nested exception type is bound to an owning
 * evaluator.
 */
namespace lornevia.application.imaging.utilities {
    using System;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.imaging.viewer;
    public class PersonNameEvaluator : lornevia.imaging.activator.Demographic.BaseEvaluator {
        public PersonNameEvaluator() {
        }

        /// <summary> Returns a formatted value of the patient data. </summary>
        /// <param name="line">The demographics dataset.</param>
        /// <param name="args">The arguments pointing to the value to evaluate.</param>
        /// <param name="activation">The activation of the activator.</param>
        public override string format(lornevia.data.model.DataSet line, lornevia.data.ArgumentResolver[] args, lornevia.imaging.viewer.Viewer.Activation activation) {
            string str = "";
            if (args.Length >= 1) {
                lornevia.data.model.DataSet line_1 = args[0].getDataSet();
                if (line_1 == null) {
                    return str;
                }
                lornevia.data.model.AttributeDefinition def_1 = lornevia.core.ContextBroker.infospace().getAttributeDefinition(args[0].attribute);
                if (def_1.getValueRepresentation() != lornevia.data.dicom.ValueRepresentation.PN) {
                    return str;
                }
                // Reads the string at index 0 under the attribute's tag, with "" as the default.
                string orgName = line_1.getStringAt(def_1.getTag(), 0, "");
                str = formatPersonName(orgName, "FAMILY_NAME, GIVEN_NAME");
            }
            return str;
        }

        /// <summary> This method parses the personName and constructs a string that
        /// represents the name according to the format in formatString.
        /// <pre>
        /// The format string can contain the following tokens:
        /// 
        /// FAMILY_NAME
        /// GIVEN_NAME
        /// MIDDLE_NAME
        /// NAME_PREFIX
        /// NAME_SUFFIX
        /// </pre> </summary>
        /// <param name="personName">A person name with components separated by ^.</param>
        /// <param name="formatString">Specifies the format of the returned string.</param>
        /// <returns>personName with the format specified in the format string.</returns>
        public static string formatPersonName(string personName, string formatString) {
            System.String str = formatString;
            {
                System.String[] @parts = new System.String[] { "", "", "", "", "" };
                int i = 0;
                bool inLoop = true;
                // Only the part before the first '=' is parsed; in DICOM PN '=' separates
                // alternative representations of the name, and the first is the alphabetic one.
                int groupEnd = personName.IndexOf('=');
                // The tokenizer returns the ^ delimiters as tokens, so empty components can be
                // counted.
                java.util.StringTokenizer t = new java.util.StringTokenizer(groupEnd >= 0 ? personName.Substring(0, groupEnd) : personName, "^", true);
                while (t.hasMoreTokens()) {
                    System.String s = t.nextToken();
                    // inLoop is true at the start or after a separator. A separator then advances
                    // i past an empty component, while one right after a value does not, since
                    // storing the value already advanced i. E.g. "Doe^^M" puts Doe in parts[0] and
                    // M in parts[2]; "^John" puts John in parts[1]. A sixth component would index
                    // past the five-element array.
                    if (s.CompareTo("^") == 0) {
                        if (inLoop) {
                            i++;
                        }
                        inLoop = true;
                    }
                    else {
                        @parts[i] = s;
                        i++;
                        inLoop = false;
                    }
                }
                {
                    // Make a list of separators.
                    System.String separatorString = formatString;
                    // Removing every token from the pattern leaves only its separator characters,
                    // e.g. ", " for the pattern format passes; that character set drives the
                    // trimming below.
                    separatorString = PersonNameEvaluator.replaceComponent(separatorString, "FAMILY_NAME", "");
                    separatorString = PersonNameEvaluator.replaceComponent(separatorString, "GIVEN_NAME", "");
                    separatorString = PersonNameEvaluator.replaceComponent(separatorString, "MIDDLE_NAME", "");
                    separatorString = PersonNameEvaluator.replaceComponent(separatorString, "NAME_PREFIX", "");
                    separatorString = PersonNameEvaluator.replaceComponent(separatorString, "NAME_SUFFIX", "");
                    // Only the first occurrence of each token is replaced. An empty part leaves
                    // its neighbouring separators behind, e.g. a family name alone yields "Doe, ".
                    str = PersonNameEvaluator.replaceComponent(str, "FAMILY_NAME", @parts[0]);
                    str = PersonNameEvaluator.replaceComponent(str, "GIVEN_NAME", @parts[1]);
                    str = PersonNameEvaluator.replaceComponent(str, "MIDDLE_NAME", @parts[2]);
                    str = PersonNameEvaluator.replaceComponent(str, "NAME_PREFIX", @parts[3]);
                    str = PersonNameEvaluator.replaceComponent(str, "NAME_SUFFIX", @parts[4]);
                    // Trim the name by removing any leading or trailing illegal separators.
                    bool quit = false;
                    // Strips leading, then trailing, characters found in the separator set, so
                    // "Doe, " becomes "Doe" and ", John" becomes "John"; a name that itself starts
                    // or ends with such a character loses it too.
                    while (((str.Length) > (0)) && !quit) {
                        if (separatorString.IndexOf((System.Char)(str[0])) >= 0) {
                            str = str.Substring(1, (str.Length) - (1));
                        }
                        else {
                            quit = true;
                        }
                    }
                    quit = false;
                    // Each cut shortens str to pos, so the next pos again indexes its last
                    // character.
                    for (int pos = (str.Length) - (1); (pos >= 0) && !quit; pos--) {
                        if (separatorString.IndexOf((System.Char)(str[pos])) >= 0) {
                            str = str.Substring(0, pos);
                        }
                        else {
                            quit = true;
                        }
                    }
                    return str;
                }
            }
        }
        
        /// <summary>
        /// Replaces only the first ordinal occurrence of findString; src comes back unchanged when
        /// the token is absent.
        /// </summary>
        private static System.String replaceComponent(System.String src, System.String findString, System.String replaceString) {
            System.String temp = src;
            {
                int index = temp.IndexOf(findString, StringComparison.Ordinal);
                if (index >= 0) {
                    temp = temp.Substring(0, index) + replaceString + temp.Substring(index + findString.Length);
                }
                return temp;
            }
        }
        
        /// <summary>
        /// Every constructor stores the container and then throws java.lang.NullPointerException if
        /// it is null, which happens only after the base constructor has run.
        /// </summary>
        public class CannotFormatPersonNameException : java.lang.Exception {
            private lornevia.application.imaging.utilities.PersonNameEvaluator container;

            public CannotFormatPersonNameException(lornevia.application.imaging.utilities.PersonNameEvaluator container) {
                this.@container = container;
                if (container == null) {
                    throw new java.lang.NullPointerException();
                }
            }

            public CannotFormatPersonNameException(lornevia.application.imaging.utilities.PersonNameEvaluator container, System.String errorMessage) : base(errorMessage) {
                this.@container = container;
                if (container == null) {
                    throw new java.lang.NullPointerException();
                }
            }

            public CannotFormatPersonNameException(lornevia.application.imaging.utilities.PersonNameEvaluator container, System.String errorMessage, java.lang.Exception innerException) : base(errorMessage, innerException) {
                this.@container = container;
                if (container == null) {
                    throw new java.lang.NullPointerException();
                }
            }
        }
    }
}
