// Stand-in for the native image library ImgProcLib.dll that DaltaNor.ImageProcess.ImageProcessManager
// imports (012_DaltaNor). It is not the product's library: it exports the three functions the
// manager calls and decodes real image files with Debian's OpenCV (libopencv-imgcodecs).
// MVIMAGE and the result codes follow ImageProcess.cs and ImageProcessManager.cs; pixel formats
// are ImgProcPixelType values. Mono finds this file through the dllmap in DaltaNor.dll.config.
#include <cstdlib>
#include <cstring>
#include <opencv2/core.hpp>
#include <opencv2/imgcodecs.hpp>
#include <opencv2/imgproc.hpp>

#define EXPORT extern "C" __attribute__((visibility("default")))

// Layout of DaltaNor.ImageProcess.MVIMAGE.
struct MVIMAGE
{
    unsigned char *pData;       // nSize bytes, rows packed without padding
    unsigned int nSize;
    unsigned int nWidth;
    unsigned int nHeight;
    unsigned int nPixelFormat;  // ImgProcPixelType
    unsigned int nReserved[8];
};

static const int IMGPROC_OK = 0x00000000;
static const int IMGPROC_E_PARAMETER = (int)0x80000004;
static const int IMGPROC_E_RESOURCE = (int)0x80000006;
static const int IMGPROC_E_NODATA = (int)0x80000008;
static const unsigned int PixelType_Mono8 = 0;
static const unsigned int PixelType_RGB24_Packed = 27;

// Reads the file as 8-bit gray or as 8-bit RGB into a malloc'd copy owned by image.
static int ReadImage(const char *filePath, MVIMAGE *image, bool rgb)
{
    if (filePath == NULL || image == NULL)
    {
        return IMGPROC_E_PARAMETER;
    }
    cv::Mat mat;
    try
    {
        mat = cv::imread(filePath, rgb ? cv::IMREAD_COLOR : cv::IMREAD_GRAYSCALE);
        if (!mat.empty() && rgb)
        {
            cv::cvtColor(mat, mat, cv::COLOR_BGR2RGB);
        }
    }
    catch (const cv::Exception &)
    {
        mat.release();
    }
    if (mat.empty())
    {
        return IMGPROC_E_NODATA;
    }
    size_t size = mat.total() * mat.elemSize();
    unsigned char *data = (unsigned char *)malloc(size);
    if (data == NULL)
    {
        return IMGPROC_E_RESOURCE;
    }
    if (mat.isContinuous())
    {
        memcpy(data, mat.data, size);
    }
    else
    {
        size_t row = (size_t)mat.cols * mat.elemSize();
        for (int y = 0; y < mat.rows; y++)
        {
            memcpy(data + y * row, mat.ptr(y), row);
        }
    }
    image->pData = data;
    image->nSize = (unsigned int)size;
    image->nWidth = (unsigned int)mat.cols;
    image->nHeight = (unsigned int)mat.rows;
    image->nPixelFormat = rgb ? PixelType_RGB24_Packed : PixelType_Mono8;
    return IMGPROC_OK;
}

EXPORT int Opencv_GetGrayImage(const char *filePath, MVIMAGE *image)
{
    return ReadImage(filePath, image, false);
}

EXPORT int Opencv_GetRgbImage(const char *filePath, MVIMAGE *image)
{
    return ReadImage(filePath, image, true);
}

// Frees the pixels of an image filled by one of the readers above.
EXPORT int Opencv_ReleaseImage(MVIMAGE *image)
{
    if (image == NULL)
    {
        return IMGPROC_E_PARAMETER;
    }
    free(image->pData);
    image->pData = NULL;
    image->nSize = 0;
    return IMGPROC_OK;
}
