/*
 * Holds shared constants: numeric kinds and handles passed to Proxy constructors, and atom names
 * that Configurator preloads and uses as its property name and type.
 */
namespace lornevia.toolkit
{
using System;
public class Catalog
{
public Catalog(){}


public const Int32 IAP_CONTROL = 100;
public const Int32 IAP_CLIENT = 101;
public const Int32 IAP_CONFIG = 102;
public const Int32 SERVER_INTERNAL_BASE = 1024;
public const Int32 CONFIG_EXTERNAL_HANDLE = 1023;
public const Int32 CONTROL_EXTERNAL_HANDLE = 1014;
public const System.String RESOURCE_PROPERTY_NAME = "RESOURCE_MANAGER";
public const System.String IAP_STRING = "IAP_STRING";
public const System.String IAP_FLOAT = "IAP_FLOAT";
public const System.String IAP_FLOATS = "IAP_FLOATS";
public const System.String IAP_INTEGER = "IAP_INTEGER";
public const System.String IAP_INTEGERS = "IAP_INTEGERS";
public const System.String IAP_BOOLEAN = "IAP_BOOLEAN";
/// <summary>
/// Unlike the plain names above, these three atom names are XML property descriptions listing their
/// fields: two for a size or point, four for a rectangle.
/// </summary>
public const System.String IAP_SIZE = "<property inputFormat=\"Int\"><value>Width</value><value>Height</value></property>";
public const System.String IAP_POINT = "<property inputFormat=\"Float\"><value>x</value><value>y</value></property>";
public const System.String IAP_RECTANGLE = "<property inputFormat=\"Float\"><value>x1</value><value>y1</value><value>x2</value><value>y2</value></property>";
}
}
