/*
 * Stand-in for the native OTP engine vOTPCore.dll, which can't be had here.
 *
 * It exports the entry points that prileno.vSAL.vOTPCoreWindows/src/vOTPCore.cs declares and
 * computes with a scheme of its own (HMAC-SHA1 from OpenSSL); it is not the real engine's.
 * Wide strings are UTF-16 (Mono's LPWStr), the *Windows calls take and give 8-bit strings, and
 * every string returned belongs to the engine object until DisposevOTPCore frees it. A failure
 * gives "" and never a null pointer.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <openssl/hmac.h>
#include <openssl/rand.h>

static const char ENGINE_KEY[] = "vOTPCore stand-in engine key";

typedef struct
{
    void **strings;
    size_t count;
} Engine;

static void *keep(Engine *engine, void *text)
{
    engine->strings = realloc(engine->strings, (engine->count + 1) * sizeof(void *));
    engine->strings[engine->count++] = text;
    return text;
}

/* UTF-16 to UTF-8; the caller frees the result. */
static char *narrow(const uint16_t *wide)
{
    size_t n = 0;
    while (wide && wide[n])
        n++;
    char *text = malloc(n * 3 + 1), *p = text;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = wide[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && wide[i + 1] >= 0xDC00 && wide[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (wide[++i] - 0xDC00);
        if (c < 0x80)
            *p++ = (char)c;
        else if (c < 0x800)
        {
            *p++ = (char)(0xC0 | c >> 6);
            *p++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *p++ = (char)(0xE0 | c >> 12);
            *p++ = (char)(0x80 | (c >> 6 & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *p++ = (char)(0xF0 | c >> 18);
            *p++ = (char)(0x80 | (c >> 12 & 0x3F));
            *p++ = (char)(0x80 | (c >> 6 & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return text;
}

/* Takes an ASCII result, frees it and gives it back as UTF-16 owned by the engine. */
static uint16_t *widen(Engine *engine, char *text)
{
    size_t n = strlen(text);
    uint16_t *wide = malloc((n + 1) * sizeof(uint16_t));
    for (size_t i = 0; i <= n; i++)
        wide[i] = (unsigned char)text[i];
    free(text);
    return keep(engine, wide);
}

static int is_digits(const char *text, size_t min, size_t max)
{
    size_t n = strlen(text);
    return n >= min && n <= max && strspn(text, "0123456789") == n;
}

static int is_hex(const char *text)
{
    size_t n = strlen(text);
    return n % 2 == 0 && strspn(text, "0123456789abcdefABCDEF") == n;
}

static int verify_seed(const char *seed)
{
    return strlen(seed) >= 16 && is_hex(seed);
}

static char *to_hex(const unsigned char *bytes, size_t len)
{
    char *hex = malloc(len * 2 + 1);
    for (size_t i = 0; i < len; i++)
        sprintf(hex + i * 2, "%02X", bytes[i]);
    hex[len * 2] = 0;
    return hex;
}

static char *hmac_hex(const char *key, const char *message)
{
    unsigned char mac[20];
    HMAC(EVP_sha1(), key, (int)strlen(key), (const unsigned char *)message, strlen(message), mac, NULL);
    return to_hex(mac, sizeof mac);
}

/* The caller frees the result; hex must be even-length hex. */
static unsigned char *from_hex(const char *hex, size_t *len)
{
    *len = strlen(hex) / 2;
    unsigned char *bytes = malloc(*len + 1);
    for (size_t i = 0; i < *len; i++)
    {
        unsigned int byte;
        sscanf(hex + i * 2, "%2x", &byte);
        bytes[i] = (unsigned char)byte;
    }
    return bytes;
}

/* The bytes of the hex text XOR a keystream whose block i is HMAC-SHA1(key, i); "" unless hex. */
static char *xor_hex(const char *key, const char *hex)
{
    if (!is_hex(hex))
        return strdup("");
    size_t len;
    unsigned char *bytes = from_hex(hex, &len), block[20];
    for (size_t i = 0; i < len; i++)
    {
        if (i % 20 == 0)
        {
            uint32_t index = (uint32_t)(i / 20);
            unsigned char counter[4] = { index >> 24, index >> 16 & 0xFF, index >> 8 & 0xFF, index & 0xFF };
            HMAC(EVP_sha1(), key, (int)strlen(key), counter, sizeof counter, block, NULL);
        }
        bytes[i] ^= block[i % 20];
    }
    char *result = to_hex(bytes, len);
    free(bytes);
    return result;
}

static char *encrypt_seed(const char *seed)
{
    return verify_seed(seed) ? xor_hex(ENGINE_KEY, seed) : strdup("");
}

void *CreatevOTPCore(void)
{
    return calloc(1, sizeof(Engine));
}

void DisposevOTPCore(void *pObject)
{
    Engine *engine = pObject;
    for (size_t i = 0; i < engine->count; i++)
        free(engine->strings[i]);
    free(engine->strings);
    free(engine);
}

int CallVerifySeedUni(void *pObject, const uint16_t *seed)
{
    char *text = narrow(seed);
    int valid = verify_seed(text);
    free(text);
    return valid;
}

int CallVerifyPinUni(void *pObject, const uint16_t *pin)
{
    char *text = narrow(pin);
    int valid = is_digits(text, 4, 8);
    free(text);
    return valid;
}

int CallVerifyChallengeUni(void *pObject, const uint16_t *challenge)
{
    char *text = narrow(challenge);
    int valid = is_digits(text, 1, 16);
    free(text);
    return valid;
}

int CallGeneratePasscodeUni(void *pObject, const uint16_t *seed, const uint16_t *pin, const uint16_t *challenge, uint16_t **vOTP)
{
    char *seedText = narrow(seed), *pinText = narrow(pin), *challengeText = narrow(challenge);
    char *otp;
    int ret = 1;
    if (verify_seed(seedText) && is_digits(pinText, 4, 8) && is_digits(challengeText, 1, 16))
    {
        size_t len;
        unsigned char *key = from_hex(seedText, &len), mac[20];
        char *message = malloc(strlen(pinText) + strlen(challengeText) + 2);
        sprintf(message, "%s:%s", pinText, challengeText);
        HMAC(EVP_sha1(), key, (int)len, (const unsigned char *)message, strlen(message), mac, NULL);

        /* RFC 4226 dynamic truncation, cut to 8 digits. */
        int offset = mac[19] & 0x0F;
        uint32_t code = (uint32_t)(mac[offset] & 0x7F) << 24 | (uint32_t)mac[offset + 1] << 16 | (uint32_t)mac[offset + 2] << 8 | mac[offset + 3];
        otp = malloc(9);
        sprintf(otp, "%08u", code % 100000000u);
        free(key);
        free(message);
        ret = 0;
    }
    else
        otp = strdup("");
    free(seedText);
    free(pinText);
    free(challengeText);
    *vOTP = widen(pObject, otp);
    return ret;
}

uint16_t *CallEncryptSeedUni(void *pObject, const uint16_t *seed)
{
    char *text = narrow(seed);
    char *result = encrypt_seed(text);
    free(text);
    return widen(pObject, result);
}

uint16_t *CallDecryptSeedUni(void *pObject, const uint16_t *encryptedSeed)
{
    char *text = narrow(encryptedSeed);
    char *result = xor_hex(ENGINE_KEY, text);
    free(text);
    return widen(pObject, result);
}

char *CallEncryptSeedWindows(void *pObject, const char *seed)
{
    return keep(pObject, encrypt_seed(seed ? seed : ""));
}

char *CallDecryptSeedWindows(void *pObject, const char *encryptedSeed)
{
    return keep(pObject, xor_hex(ENGINE_KEY, encryptedSeed ? encryptedSeed : ""));
}

uint16_t *CallGenerateChallengeUni(void *pObject)
{
    uint32_t random;
    RAND_bytes((unsigned char *)&random, sizeof random);
    char *challenge = malloc(9);
    sprintf(challenge, "%08u", random % 100000000u);
    return widen(pObject, challenge);
}

uint16_t *CallGetKeyFromActivationCodeUni(void *pObject, const uint16_t *activationCode, const uint16_t *challange)
{
    char *code = narrow(activationCode), *challenge = narrow(challange);
    char *key = (*code && *challenge) ? hmac_hex(code, challenge) : strdup("");
    free(code);
    free(challenge);
    return widen(pObject, key);
}

int CallVerifySignatureUni(void *pObject, const uint16_t *data, const uint16_t *key)
{
    char *text = narrow(data), *keyText = narrow(key);
    char *bar = strrchr(text, '|');
    int valid = 0;
    if (bar)
    {
        *bar = 0;
        char *expected = hmac_hex(keyText, text);
        valid = strcasecmp(bar + 1, expected) == 0;
        free(expected);
    }
    free(text);
    free(keyText);
    return valid;
}

int CallDecryptActivatedSeedUni(void *pObject, const uint16_t *encryptedSeed, const uint16_t *key, uint16_t **seed)
{
    char *text = narrow(encryptedSeed), *keyText = narrow(key);
    char *result = xor_hex(keyText, text);
    int ret = verify_seed(result) ? 0 : 2;
    if (ret != 0)
    {
        free(result);
        result = strdup("");
    }
    free(text);
    free(keyText);
    *seed = widen(pObject, result);
    return ret;
}
