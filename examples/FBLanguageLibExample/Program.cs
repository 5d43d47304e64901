using System;
using FBLanguageLib;

// Prints a few labels in each of the four languages (0 chs, 1 chr, 2 en, 3 zw).
for (int n = 0; n < 4; n++)
{
    var d = new Dict(n);
    Console.WriteLine($"{(LanguageType)n}: {d.安装.InCurrentLanguage} | {d.词典.InCurrentLanguage} | {d.屏幕键盘.InCurrentLanguage} | {d.帮助.InCurrentLanguage}");
}
