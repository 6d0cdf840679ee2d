using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class VehicleData
{
    public Dictionary<string, VehiclePart.PartType> partTypes = null;
    public Dictionary<string, EditableFieldGroup> parts = null;
    public Dictionary<string, EditableFieldGroup> materials = new Dictionary<string, EditableFieldGroup>();

    /// <summary>
    /// Пробует загрузить файл с настройками машины по пути
    /// </summary>
    /// <returns>Возвращает null в случае, когда файла нет.</returns>
    public static VehicleData Load(string filePath)
    {
        // A missing file gives null rather than an exception, so callers must check for null.
        if (File.Exists(filePath))
        {
            return Load(File.ReadAllBytes(filePath));
        }

        return null;
    }

    /// <summary>
    /// загружает файл машины из массива байт
    /// </summary>
    public static VehicleData Load(byte[] bytes)
    {
        if (bytes != null)
        {
            // A payload that deserializes to null still yields an empty VehicleData, so only a
            // null byte array returns null.
            VehicleData vd = ByteSeriliazer.Deseriliaze<VehicleData>(bytes);

            if (vd == null)
            {
                vd = new VehicleData();
            }

            // Deserialized data may lack dictionaries, so they are created here before any caller
            // reads them.
            vd.PrepareArrays();

            return vd;
        }

        return null;
    }

    /// <summary>
    /// Инициализация словарей, которые не были созданы.
    ///
    /// Вместо переопределения конструктора здесь проверка на null и при необходимости создание.
    /// </summary>
    public void PrepareArrays()
    {
        // Existing entries are kept; only missing dictionaries are made, so calling this twice is
        // harmless.
        if (parts == null)
        {
            parts = new Dictionary<string, EditableFieldGroup>();
        }

        if (partTypes == null)
        {
            partTypes = new Dictionary<string, VehiclePart.PartType>();
        }

        if (materials == null)
        {
            materials = new Dictionary<string, EditableFieldGroup>();
        }
    }
}
