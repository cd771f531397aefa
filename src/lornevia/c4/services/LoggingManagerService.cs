/*
 * Extends the logging service with calls that query logs, delete logs, and read and update the log
 * field definitions, each returning an AsyncResult. The nested classes are plain public-field
 * records with no serialize methods. A query is an array of Filter entries plus column names for
 * orderBy.
 */
namespace lornevia.c4.services {
    using System;
    
    
    [com.ms.vjsharp.cor.JavaInterface()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/c4/services/LoggingService;")]
    public interface LoggingManagerService : LoggingService {
        
        /// <summary>
        /// Applies the filter array to choose which logs to return, sorted by the names given in
        /// orderBy.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getLogs(LoggingManagerService.Filter[] filter, String[] orderBy);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult deleteLogs(LoggingManagerService.Filter[] filter);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getLogFields();
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult updateLogFields(LoggingManagerService.Field[] fields);
        
        /// <summary>
        /// One log entry: a level, a message, a name, and any extra fields as name/value pairs.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Log {
            
            public String level;
            
            public String message;
            
            public String name;
            
            public LoggingManagerService.Property[] fields;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Property {
            
            public String name;
            
            public String value;
        }
        
        /// <summary>
        /// Each filter matches one field name against a value.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Filter {
            
            public String name;
            
            public String value;
            
            public String textOperator;
            
            public String keyOperator;
            
            /// <summary>
            /// EQ through NE are comparison operator strings; AND and OR are the two logical
            /// connective strings.
            /// </summary>
            public const String EQ = "=";
            
            public const String LT = "<";
            
            public const String GT = ">";
            
            public const String LE = "<=";
            
            public const String GE = ">=";
            
            public const String NE = "<>";
            
            public const String AND = "AND";
            
            public const String OR = "OR";
        }
        
        /// <summary>
        /// Describes a log field: its display text and whether it is visible or extra.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Field {
            
            public String name;

            public String display;
            
            public bool visible;
            
            public bool extra;
        }
    }
}
